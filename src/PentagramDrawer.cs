/*
 * Lets the player draw strokes inside a circle around the pentagram background while chalk lasts,
 * then turns the drawn points into coefficient arrays for a demon. Press and release events from
 * InputHandler, subscribed in OnEnable, start and end a LineRenderer stroke. FixedUpdate extends
 * the held stroke, records each point as a radius band and a snapped angle, and spends chalk. When
 * chalk runs out, or CompleteDrawing is called directly, the strokes are removed, drawing is
 * locked, the points are summed per band and passed to DemonCreator, and the background animation
 * is unfrozen. Redraw clears the demon and refills the chalk for another attempt.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Содержит все методы, отвечающие за нарисовывание пентаграммы
/// </summary>
public class PentagramDrawer : MonoBehaviour
{
    [Header("Цвета:")]
    [SerializeField] private Color _highlightColor = Color.red;
    /// <summary>
    /// A released stroke starts at _highlightColor and blends toward this colour over half a second
    /// in LineFadeOut.
    /// </summary>
    [SerializeField] private Color _fadeColor = Color.maroon;

    //Коодинаты каждой точки, нарисованной пользователей в полярной системе координат
    private List<PolarCoordinate> coords = new List<PolarCoordinate>();

    //Оставшийся запас мела
    private float _chalkRemaining = 5;

    //Переменная, содержащая в себе флаг, позволяющий / запрещающий рисование, зависит от количества мела
    private bool _canDraw = true;

    //Лист со всеми нарисованными линнями
    private List<LineRenderer> _lines = new List<LineRenderer>();

    //Префаб объекта, создающегося в момент рисования мелом по доске
    [SerializeField] private GameObject _createParticlesPrefab;

    //Объект, родительский для всех нарисованных линий
    [SerializeField] private Transform _linesParent;

    //Кнопы для того, чтобы сгенерить нового демона или перерисовать его
    [SerializeField] private GameObject _demonDrawButton;
    [SerializeField] private GameObject _newDemonButton;

    private Camera _mainCamera;

    /// <summary>
    /// Радиус, в котором пользователь может рисовать
    /// </summary>
    [HideInInspector] public float DrawingRange
    {
        get { return _drawingRange; }
    }

    //Префаб с Crayon'ом
    [SerializeField] private GameObject _brushPrefab;

    //Анимация для пентаграммы
    [SerializeField] private Animator _perntagramBackgroundAnim;

    [Space(15)]
    [SerializeField] private Slider _chalkSlider;
    [Space(25)]
    //Макс расстояние, от которого можно рисовать гигантскую пентаграмму
    [SerializeField] private float _drawingRange;
    /// <summary>
    /// The stroke being extended; it is set on press and cleared on release.
    /// </summary>
    private LineRenderer _currentLine;
    /// <summary>
    /// Stops a point from being added when the cursor has not moved since the previous fixed step.
    /// </summary>
    private Vector2 _lastPos;
    private bool _isPressed;

    /// <summary>
    /// The world position of the background, captured in Start; the drawing range and the particle
    /// spawn point are measured from it.
    /// </summary>
    private Vector2 _center;

    private InputHandler _inputHandler;

    void Start()
    {
        _mainCamera = Camera.main;
        // The slider shows remaining chalk as a fraction of the full 5 units, so 1 means a full
        // stick.
        _chalkSlider.value = 1;
        // The background animation stays frozen until CompleteDrawing sets its speed back to 1.
        _perntagramBackgroundAnim.speed = 0;
        _center = _perntagramBackgroundAnim.gameObject.transform.position;
    }

    /// <summary>
    /// Drawing runs on the fixed step so each point costs Time.fixedDeltaTime of chalk at any frame
    /// rate; at Unity's default 0.02 s step, 5 units last 250 moving steps.
    /// </summary>
    void FixedUpdate()
    {
        HandleDrawing();
    }

    private void HandleDrawing()
    {
        // CompleteDrawing sets _canDraw to false, so the automatic completion below fires once per
        // drawing until Redraw.
        if (!_canDraw)
        {
            return;
        }

        if (_chalkRemaining > 0)
        {
            //Если мы держим мышь, создает линии
            if (_isPressed)
            {
                Vector2 point_pos = _mainCamera.ScreenToWorldPoint(_inputHandler.MousePosition);

                //Если пользователь попытался выйти за границу рисования
                if (Vector2.Distance(point_pos, _center) > _drawingRange)
                {
                    _isPressed = false;
                    StartCoroutine(LineFadeOut(_currentLine));
                    return;
                }

                // Chalk is spent only on steps where the cursor moved; for example, 4.5 chalk
                // minus one 0.02 step leaves 4.48, and the slider shows 0.896.
                if (point_pos != _lastPos)
                {
                    AddPoint(point_pos);
                    _chalkRemaining -= Time.fixedDeltaTime;
                    _chalkSlider.value = _chalkRemaining / 5f;
                    _lastPos = point_pos;
                }
            }
        }
        else
        {
            CompleteDrawing();
        }

    }

    /// <summary>
    /// Копнплит рисование и генерят демона по точкам
    /// </summary>
    public void CompleteDrawing()
    {
        Instantiate(_createParticlesPrefab, _center, Quaternion.identity);
        // Any fades still running would touch lines that are about to be destroyed, so all of this
        // component's coroutines are stopped first.
        StopAllCoroutines();

        foreach (LineRenderer line in _lines)
        {
            Destroy(line.gameObject);
        }
        _lines.Clear();

        //Выключаем возможность рисовать
        _canDraw = false;

        //Суммируем значения всех точек
        int[] values = new int[9]; //0 - sin^8, 1 - sin^7, 2 - sin^6, 3 - sin^5, 4 - sin^4, 5 - sin^3, 6 - sin^2, 7 - sin, 8 - const

        foreach (PolarCoordinate coord in coords)
        {
            // Each point adds the absolute value of its snapped angle to the slot of its radius
            // band, so a slot's sum grows with the number of points in that band and with how far
            // they sit from the positive x axis.
            values[coord.Value] += Mathf.Abs(coord.Angle);
        }

        //Высчитываем коэффициенты в диапазоне [0.25; 0.55]
        float[] koef_8 = { values[8] / 4000.0f, (float.Parse(values[8].ToString().Substring(0, 1)) - 1) / 8, (values[8] % 100) / 300f + 0.25f };
        float[] koef_7 = { values[7] / 4000.0f, (float.Parse(values[7].ToString().Substring(0, 1)) - 1)/8, (values[7] % 100) / 300f + 0.25f};
        float[] koef_6 = { values[6] / 4000.0f, (float.Parse(values[6].ToString().Substring(0, 1)) - 1)/8, (values[6] % 100) / 300f + 0.25f};
        float[] koef_5 = { values[5] / 4000.0f, (float.Parse(values[5].ToString().Substring(0, 1)) - 1)/8, (values[5] % 100) / 300f + 0.25f};
        float[] koef_4 = { values[4] / 4000.0f, (float.Parse(values[4].ToString().Substring(0, 1)) - 1)/8, (values[4] % 100) / 300f + 0.25f };
        float[] koef_3 = { values[3] / 4000.0f, (float.Parse(values[3].ToString().Substring(0, 1)) - 1)/8, (values[3] % 100) / 300f + 0.25f};
        float[] koef_2 = { values[2] / 4000.0f, (float.Parse(values[2].ToString().Substring(0, 1)) - 1)/8, (values[2] % 100) / 300f + 0.25f};
        float[] koef_1 = { values[1] / 4000.0f, (float.Parse(values[1].ToString().Substring(0, 1)) - 1)/8, (values[1] % 100) / 300f + 0.25f};
        float[] koef_0 = { values[0] / 4000.0f, (float.Parse(values[0].ToString().Substring(0, 1)) - 1)/8, (values[0] % 100) / 300f + 0.25f};

        // The arrays are passed from sin^8 down to the constant term, in the slot order noted
        // above.
        DemonCreator.Instance.CreateDemonFromKoefficients(koef_8, koef_7, koef_6, koef_5, koef_4, koef_3, koef_2, koef_1, koef_0, false);
        _perntagramBackgroundAnim.speed = 1;
    }


    /// <summary>
    /// Appends the point to the current stroke and records it in coords; it is called only while a
    /// stroke is held, so _currentLine is set.
    /// </summary>
    void AddPoint(Vector2 point_pos)
    {
        //Расширяем линию на 1 позицию
        _currentLine.positionCount += 1;

        //Вычисляем новый индекс последней позиции
        int new_line_pos = _currentLine.positionCount - 1;

        //Ставим в эту позицию точку
        _currentLine.SetPosition(new_line_pos, point_pos);


        //Вычисление угла, который описывает точка относительно центра поля
        int angle_in_degrees = Mathf.RoundToInt((Mathf.Atan2(point_pos.y, point_pos.x) * Mathf.Rad2Deg) / 15) * 15;

        //Вычисление значения радиуса круга, в котором рисует наш пользователь от 0 до 8
        int value = Mathf.Clamp(Mathf.RoundToInt(((point_pos.magnitude / 4) * 10) - 2), 0, 8);

        coords.Add(new PolarCoordinate(value, angle_in_degrees));
    }

    /// <summary>
    /// Value is the 0–8 band used as a slot index in CompleteDrawing; Angle is the snapped angle in
    /// degrees.
    /// </summary>
    public class PolarCoordinate
    {
        public int Value;
        public int Angle;
        public PolarCoordinate(int value, int angle)
        {
            Value = value;
            Angle = angle;
        }
    }

    /// <summary>
    /// Starts a stroke only inside the circle; a press outside it is ignored and leaves _isPressed
    /// false.
    /// </summary>
    void OnMousePressed()
    {
        if (!_canDraw)
        {
            return;
        }

        Vector2 point_pos = _mainCamera.ScreenToWorldPoint(_inputHandler.MousePosition);

        //Если пользователь попытался выйти за границу рисования
        if (Vector2.Distance(point_pos, _center) > _drawingRange)
        {
            return;
        }

        _isPressed = true;

        //Создаем новую линию
        _currentLine = Instantiate(_brushPrefab, _linesParent).GetComponent<LineRenderer>();

        _lines.Add(_currentLine);

        // Both initial positions are set to the press point so a single click shows as a dot.
        // AddPoint appends after index 1, which relies on the brush prefab holding two positions.
        _currentLine.SetPosition(0, point_pos);
        _currentLine.SetPosition(1, point_pos);
        _lastPos = point_pos;
    }

    void OnMouseReleased()
    {
        if (_currentLine != null)
        {
            // The released stroke fades; a release with no stroke only clears the flag.
            StartCoroutine(LineFadeOut(_currentLine));
        }

        _isPressed = false;
        _currentLine = null;
    }

    /// <summary>
    /// Over 0.5 s, t = timer × 2 falls from 1 toward 0, blending the stroke's single gradient key
    /// from _highlightColor toward _fadeColor. After 0.25 s, t is 0.5, halfway between the two.
    /// Each pass waits about one frame.
    /// </summary>
    IEnumerator LineFadeOut(LineRenderer line)
    {
        GradientColorKey[] color_keys = new GradientColorKey[] { new GradientColorKey(_fadeColor, 0.0f) };
        GradientAlphaKey[] alpha_keys = new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f) };
        Gradient line_gradient = new Gradient();
        float timer = 0.5f;



        while (timer > 0)
        {
            color_keys[0].color = Color.Lerp(_fadeColor, _highlightColor, (timer * 2));
            alpha_keys[0].alpha = Mathf.Lerp(_fadeColor.a, _highlightColor.a, (timer * 2));

            line_gradient.colorKeys = color_keys;
            line_gradient.alphaKeys = alpha_keys;

            line.colorGradient = line_gradient;
            yield return new WaitForSeconds(Time.deltaTime);
            timer -= Time.deltaTime;
        }
    }

    public void Redraw()
    {
        // Deactivating and then reactivating the background restarts its animation; setting speed
        // to 0 afterwards freezes it again until the next completion.
        _perntagramBackgroundAnim.gameObject.SetActive(false);

        DemonCreator.Instance.ClearDemon();
        _canDraw = true;

        _isPressed = false;

        _currentLine = null;

        // Chalk and the slider return to full and the last drawing's points are dropped, so the
        // next demon comes from the new strokes alone; CompleteDrawing has already removed the strokes.
        _chalkRemaining = 5;
        _chalkSlider.value = 1;
        coords.Clear();

        _perntagramBackgroundAnim.gameObject.SetActive(true);
        _perntagramBackgroundAnim.speed = 0;
    }

    private void OnDisable()
    {
        // Clearing the stroke state stops a held press from carrying over after re-enabling.
        // Removing the listeners added in OnEnable keeps callbacks from reaching a disabled
        // drawer.
        StopAllCoroutines();
        _isPressed = false;
        _currentLine = null;

        _inputHandler.OnMousePressed.RemoveListener(OnMousePressed);
        _inputHandler.OnMouseReleased.RemoveListener(OnMouseReleased);
    }

    private void OnEnable()
    {
        _inputHandler = Singleton<InputHandler>.Instance;
        _inputHandler.OnMousePressed.AddListener(OnMousePressed);
        _inputHandler.OnMouseReleased.AddListener(OnMouseReleased);

        // The background shows only when the float stored under the selected slot's key plus
        // "Body0" is non-zero; with nothing stored it reads as 0 and stays hidden.
        _perntagramBackgroundAnim.gameObject.SetActive(PlayerPrefs.GetFloat(MenuController.Instance.TargetSlot + "Body0", 0) != 0);
    }
}
