/*
 * Drives the desktop demon. Start loads the saved slot's coefficients from PlayerPrefs, builds the
 * demon through DemonCreator and maximizes the main window; Update then moves the demon toward the
 * system cursor every frame. Anger rises while the demon is within 0.5 units of the cursor and
 * falls otherwise. Once anger passes 50, RageCoroutine waits until the demon reaches its aim point
 * and then pushes the cursor away. Update and the coroutine share _anger, _raging, _target and
 * _targetOffset, and _raging keeps a second rage from starting while one runs.
 */
using System.Collections;
using Desktopia;
using UnityEngine;

public class DesktopController : MonoBehaviour
{
    private Animator _demonAnim;
    [SerializeField] private GameObject _rageParticlePrefab;

    [SerializeField] private GameObject _demon;
    [SerializeField] private SpriteRenderer _leftEye;
    [SerializeField] private SpriteRenderer _rightEye;
    private Vector2 _target;
    private Vector2 _targetOffset;
    private float _speed;

    private DemonCreator _demonCreator;
    private InputHandler _inputHandler;
    private Camera _mainCamera;

    private bool _raging;

    private int _targetSlot;

    private void Start()
    {
        Desktopia.Windows.Main.Maximize();

        // The selected slot defaults to 0. Every coefficient key is the slot number followed by
        // the part name and an index 0–2, the same keys the menu reads.
        _targetSlot = PlayerPrefs.GetInt("Slot", 0);

        _demonCreator = DemonCreator.Instance;
        _inputHandler = Singleton<InputHandler>.Instance;
        _inputHandler.QuitPressed.AddListener(Quit);
        Singleton<MusicController>.Instance.ChangeToIngameVolume();

        _mainCamera = Camera.main;

        float[] body = { PlayerPrefs.GetFloat($"{_targetSlot}Body0"),
                         PlayerPrefs.GetFloat($"{_targetSlot}Body1"),
                         PlayerPrefs.GetFloat($"{_targetSlot}Body2") };
        float[] head = { PlayerPrefs.GetFloat($"{_targetSlot}Head0"),
                         PlayerPrefs.GetFloat($"{_targetSlot}Head1"),
                         PlayerPrefs.GetFloat($"{_targetSlot}Head2") };
        float[] leg = { PlayerPrefs.GetFloat($"{_targetSlot}Leg0"),
                        PlayerPrefs.GetFloat($"{_targetSlot}Leg1"),
                        PlayerPrefs.GetFloat($"{_targetSlot}Leg2") };
        float[] arm = { PlayerPrefs.GetFloat($"{_targetSlot}Arm0"),
                        PlayerPrefs.GetFloat($"{_targetSlot}Arm1"),
                        PlayerPrefs.GetFloat($"{_targetSlot}Arm2") };
        float[] tail = { PlayerPrefs.GetFloat($"{_targetSlot}Tail0"),
                         PlayerPrefs.GetFloat($"{_targetSlot}Tail1"),
                         PlayerPrefs.GetFloat($"{_targetSlot}Tail2") };
        float[] wing = { PlayerPrefs.GetFloat($"{_targetSlot}Wing0"),
                         PlayerPrefs.GetFloat($"{_targetSlot}Wing1"),
                         PlayerPrefs.GetFloat($"{_targetSlot}Wing2") };
        float[] horn = { PlayerPrefs.GetFloat($"{_targetSlot}Horn0"),
                         PlayerPrefs.GetFloat($"{_targetSlot}Horn1"),
                         PlayerPrefs.GetFloat($"{_targetSlot}Horn2") };
        float[] eye = { PlayerPrefs.GetFloat($"{_targetSlot}Eye0"),
                        PlayerPrefs.GetFloat($"{_targetSlot}Eye1"),
                        PlayerPrefs.GetFloat($"{_targetSlot}Eye2") };
        float[] mouth = { PlayerPrefs.GetFloat($"{_targetSlot}Mouth0"),
                          PlayerPrefs.GetFloat($"{_targetSlot}Mouth1"),
                          PlayerPrefs.GetFloat($"{_targetSlot}Mouth2") };

        _demonCreator.CreateDemonFromKoefficients(body, head, leg, arm, tail, wing, horn, eye, mouth, true);

        _demonAnim = _demon.GetComponent<Animator>();
    }

    /// <summary>
    /// Starts at 10 and is kept within 0–100 by Update. A rage drains it and then resets it to 15.
    /// </summary>
    private float _anger = 10;

    private void Update()
    {
        // The cursor position is converted to world space and its y is negated before it becomes
        // the chase target.
        var currentCursorPos = (Vector2)_mainCamera.ScreenToWorldPoint(Desktopia.Cursor.Position) * new Vector2(1, -1);
        _target = currentCursorPos;

        if (Vector2.Distance(_demon.transform.position, _target) < 0.5f)
        {
            // Near the cursor, anger grows by 6 to 24 per second, with both random factors
            // rerolled each frame.
            _anger = Mathf.Clamp(_anger + Random.Range(1f, 2f) * Random.Range(6f, 12f) * Time.deltaTime, 0f, 100f);
        }
        else
        {
            // Away from the cursor, anger falls by 0 to 51 per second, so it can drain much faster
            // than it builds.
            _anger = Mathf.Clamp(_anger - Random.Range(0f, 3f) * Random.Range(8f, 17f) * Time.deltaTime, 0f, 100f);
        }

        // Example: anger 10 gives √12 × 0.4 ≈ 1.39, and three times that, about 4.16, during a
        // rage.
        _speed = Mathf.Sqrt(_anger + 2) * 0.4f * (_raging ? 3 : 1);

        float distance = Vector2.Distance(_target, _demon.transform.position);
        // The step grows with √(distance + 0.75): about 0.87 × speed per second on top of the
        // target and 2 × speed at 3.25 units. Distant demons therefore catch up faster.
        _demon.transform.position = Vector3.MoveTowards(
            _demon.transform.position,
            _target + _targetOffset,
            Time.deltaTime *
            _speed *
            Mathf.Sqrt(distance + 0.75f));

        // The aim offset random-walks on each axis at a rate proportional to distance and is
        // clamped to ±(2 × distance + 1). Near the cursor this bound shrinks toward ±1, so the
        // demon closes in.
        _targetOffset = new(Mathf.Clamp(_targetOffset.x + Time.deltaTime * Random.Range(-1f, 1f) * distance, -distance * 2f - 1f, distance * 2f + 1f),
                            Mathf.Clamp(_targetOffset.y + Time.deltaTime * Random.Range(-1f, 1f) * distance, -distance * 2f - 1f, distance * 2f + 1f));

        // RageCoroutine sets _raging before its first yield, so the next frame's check cannot
        // start a second rage.
        if (_anger > 50f && !_raging)
        {
            StartCoroutine(RageCoroutine());
        }
    }

    private void Quit()
    {
        Application.Quit();
    }

    private IEnumerator RageCoroutine()
    {
        _raging = true;

        // The rage holds here until the demon is within 1 unit of its aim point; only then do the
        // eyes change and the cursor push begin.
        yield return new WaitUntil(() => Vector2.Distance(_target + _targetOffset, _demon.transform.position) < 1f);

        Color left_eye_cached_color = _leftEye.color;
        Color right_eye_cached_color = _rightEye.color;

        _leftEye.color = Color.burlywood;
        _rightEye.color = Color.burlywood;

        float timer = 1f;

        // Unit direction from the aim point to the demon. The particle is rotated to face it, and
        // the cursor is pushed along it.
        Vector2 offset = (Vector2)_demon.transform.position - _target - _targetOffset;
        offset.Normalize();
        

        Instantiate(_rageParticlePrefab,
                    _demon.transform.position,
                    Quaternion.Euler(0f, 0f, Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg));

        Singleton<SoundsController>.Instance.SpawnNewSound(2, true, 0.95f, 1.05f);
        // The timer drops by the fixed timestep each iteration, so a 0.02 step gives 50 pushes.
        // Anger falls by 0.2 each time, so each push is a little weaker than the last.
        while (timer > 0f)
        {
            timer -= Time.fixedDeltaTime;
            _anger -= Time.fixedDeltaTime * 10; 
            yield return new WaitForSeconds(Time.fixedDeltaTime / 25f);
            Desktopia.Cursor.Move(offset * _anger * Time.fixedDeltaTime);
        }

        // After the push, anger resets to 15, well below the threshold of 50. The cached eye
        // colours are then restored and _raging is cleared.
        _anger = 15;

        _leftEye.color = left_eye_cached_color;
        _rightEye.color = right_eye_cached_color;

        _raging = false;
    }
}
