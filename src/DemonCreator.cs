/*
 * Builds the whole demon from nine coefficient arrays, [size, shape, colour] a part. The head, the
 * horns and the eyes are handed to the DemonHeadCreator on the same object; the body, legs, arms, tail
 * and wings are closed SpriteShape splines lerped from the same 57 points, and the mouth is scaled and
 * coloured as the eyes are. The demon's children stand in VisiblePart's order. A demon just drawn is
 * saved under MenuController's target slot; one read back from PlayerPrefs is only shown.
 */
using UnityEngine;
using UnityEngine.U2D;
using Gray.Functions;

/// <summary>
/// Создает демона по коэффициентам
/// </summary>
[RequireComponent(typeof(DemonHeadCreator))]
public class DemonCreator : MonoBehaviour
{
    //Ссылка на демона этой сцены
    public static DemonCreator Instance;

    [SerializeField] private Gradient _bodyGradient;
    [SerializeField] private Gradient _legGradient;
    [SerializeField] private Gradient _armGradient;
    [SerializeField] private Gradient _tailGradient;
    [SerializeField] private Gradient _wingGradient;
    [SerializeField] private Gradient _mouthGradient;
    [SerializeField][Range(0f, 1f)] private float _curviness = 0.3f;

    private DemonHeadCreator _headCreator;
    private GameObject[] _parts;
    private SpriteRenderer _mouthColor;

    private void Awake()
    {
        Instance = this;

        _headCreator = GetComponent<DemonHeadCreator>();
        _parts = new GameObject[(int)VisiblePart.Mouth + 1];
        for (int i = 0; i < _parts.Length; i++)
        {
            _parts[i] = transform.GetChild(i).gameObject;
        }
        _mouthColor = _parts[(int)VisiblePart.Mouth].GetComponent<SpriteRenderer>();
    }

    public void CreateDemonFromKoefficients(float[] body, float[] head, float[] leg, float[] arm, float[] tail, float[] wing, float[] horn, float[] eye, float[] mouth, bool fromPlayerPrefs)
    {
        //Новый демон сохраняется в выбранный слот
        if (!fromPlayerPrefs)
        {
            string[] names = { "Body", "Head", "Leg", "Arm", "Tail", "Wing", "Horn", "Eye", "Mouth" };
            float[][] koefficients = { body, head, leg, arm, tail, wing, horn, eye, mouth };
            for (int i = 0; i < names.Length; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    PlayerPrefs.SetFloat($"{MenuController.Instance.TargetSlot}{names[i]}{j}", koefficients[i][j]);
                }
            }
            MenuController.Instance.DemonCreated();
        }

        // Head, horns and eyes; the head creator also clamps the colours of all parts
        _headCreator.CreateDemonFromKoefficients(body, head, leg, arm, tail, wing, horn, eye, mouth);

        float SumOfColors = _headCreator.BodyColor + _headCreator.HeadColor + _headCreator.LegColor + _headCreator.ArmColor +
                            _headCreator.TailColor + _headCreator.WingColor + _headCreator.HornColor + _headCreator.EyeColor;

        CreatePart(VisiblePart.Body, 0, 4, body, _bodyGradient, SumOfColors);
        CreatePart(VisiblePart.LeftLeg, 9, 15, leg, _legGradient, SumOfColors);
        CreatePart(VisiblePart.RightLeg, 15, 21, leg, _legGradient, SumOfColors);
        CreatePart(VisiblePart.LeftArm, 21, 27, arm, _armGradient, SumOfColors);
        CreatePart(VisiblePart.RightArm, 27, 33, arm, _armGradient, SumOfColors);
        CreatePart(VisiblePart.Tail, 33, 39, tail, _tailGradient, SumOfColors);
        CreatePart(VisiblePart.LeftWing, 39, 45, wing, _wingGradient, SumOfColors);
        CreatePart(VisiblePart.RightWing, 45, 51, wing, _wingGradient, SumOfColors);

        // Mouth
        float MouthSize = Mathf.Clamp01(mouth[0]);
        float MouthShape = Mathf.Clamp01(mouth[1]);
        float MouthColor = Mathf.Clamp01(mouth[2]);
        _parts[(int)VisiblePart.Mouth].transform.localScale = new Vector2(1f, (MouthShape + 4) / 5) * (MouthSize + 3) * 0.15f;
        _mouthColor.color = _mouthGradient.Evaluate((MouthColor * 2 + SumOfColors) / 10);

        foreach (GameObject part in _parts)
        {
            part.SetActive(true);
        }
    }

    /// <summary>
    /// Closed spline through the part's points, lerped by its size, with tangents from its shape
    /// </summary>
    private void CreatePart(VisiblePart part, int from, int to, float[] koefficients, Gradient gradient, float SumOfColors)
    {
        float Size = Mathf.Clamp01(koefficients[0]);
        float Shape = Mathf.Clamp(koefficients[1], 0.3f, 0.7f);
        float PartColor = Mathf.Clamp01(koefficients[2]);

        var PartSpline = _parts[(int)part].GetComponent<SpriteShapeController>().spline;
        PartSpline.Clear();

        Vector2[] PointsPositions = Functions.Vector2ArrayLerp(_headCreator._minSizePositions[from..to], _headCreator._maxSizePositions[from..to], Size);

        for (int i = 0; i < PointsPositions.Length; i++)
        {
            PartSpline.InsertPointAt(i, PointsPositions[i]);
            PartSpline.SetTangentMode(i, ShapeTangentMode.Continuous);
            PartSpline.SetLeftTangent(i, PointsPositions[(i + PointsPositions.Length - 1) % PointsPositions.Length] * _curviness * Shape);
            PartSpline.SetRightTangent(i, PointsPositions[(i + 1) % PointsPositions.Length] * _curviness * Shape);
        }

        _parts[(int)part].GetComponent<SpriteShapeRenderer>().color = gradient.Evaluate((PartColor * 2 + SumOfColors) / 10);
    }

    /// <summary>
    /// Прячет демона до следующего создания
    /// </summary>
    public void ClearDemon()
    {
        foreach (GameObject part in _parts)
        {
            part.SetActive(false);
        }
    }
}
