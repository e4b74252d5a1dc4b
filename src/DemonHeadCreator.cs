/*
 * Rebuilds a demon's head outline, both horns and both eyes from a set of coefficients.
 * CreateDemonFromKoefficients clamps the incoming arrays into the public fields and then calls
 * CreateDemon. CreateDemon clears and refills each SpriteShape spline from anchor points taken
 * from _minSizePositions and _maxSizePositions, tints every part from its gradient, and scales and
 * tilts the eyes. Start caches the eyebrow transforms and eye-colour renderers from the eye
 * children, so it has to have run before the first CreateDemon call. The body, leg, arm, tail and
 * wing colours only feed the shared colour sum that shifts every tint here.
 */
using UnityEngine;
using UnityEngine.U2D;
using Gray.Functions;
using System;

public class DemonHeadCreator : MonoBehaviour
{
    /// <summary>
    /// Colour coefficients of parts not drawn by this component. They are only added into the
    /// colour sum in CreateDemon, so changing any of them shifts the head, horn and eye tints.
    /// </summary>
    [HideInInspector] public float BodyColor;
    [HideInInspector] public float LegColor;
    [HideInInspector] public float ArmColor;
    [HideInInspector] public float TailColor;
    [HideInInspector] public float WingColor;

    [SerializeField] private SpriteShapeController _head;
    [SerializeField] private Gradient _headGradient;
    [HideInInspector] public float HeadSize;
    [HideInInspector] public float HeadShape;
    [HideInInspector] public float HeadColor;

    [SerializeField] private SpriteShapeController _rightHorn;
    [SerializeField] private SpriteShapeController _leftHorn;
    [SerializeField] private Gradient _hornGradient;
    /// <summary>
    /// Shared multiplier for every spline tangent. With shape values clamped to 0.3–0.7, a tangent
    /// at the default 0.3 ends up at 9 to 21 percent of a neighbouring point's position.
    /// </summary>
    [SerializeField][Range(0f, 1f)] private float _curviness = 0.3f;
    [HideInInspector] public float HornSize;
    [HideInInspector] public float HornShape;
    [HideInInspector] public float HornColor;

    [SerializeField] private Transform _leftEye;
    [SerializeField] private Transform _rightEye;
    /// <summary>
    /// Filled in Start from child 0 of each eye (the eyebrow) and child 1 (the coloured sprite), so
    /// the eyes must keep that child order.
    /// </summary>
    private Transform _leftEyebrow;
    private Transform _rightEyebrow;
    private SpriteRenderer _leftEyeColor;
    private SpriteRenderer _rightEyeColor;
    [SerializeField] private Gradient _eyeGradient;
    [HideInInspector] public float EyeSize;
    [HideInInspector] public float EyeShape;
    [HideInInspector] public float EyeColor;

    /// <summary>
    /// Outline anchor points. Slice 4..9 (five points) feeds the head, and 51..54 and 54..57 (three
    /// points each) feed the left and right horns, so both arrays need at least 57 entries in
    /// matching layouts.
    /// </summary>
    public Vector2[] _minSizePositions;
    public Vector2[] _maxSizePositions;

    private void Start()
    {
        _leftEyebrow = _leftEye.transform.GetChild(0);
        _rightEyebrow = _rightEye.transform.GetChild(0);
        _leftEyeColor = _leftEye.transform.GetChild(1).gameObject.GetComponent<SpriteRenderer>();
        _rightEyeColor = _rightEye.transform.GetChild(1).gameObject.GetComponent<SpriteRenderer>();
    }

    private void CreateDemon()
    {
        // Sum of all eight colour coefficients; each is 0–1 after clamping, so the sum is 0–8.
        // Every part's gradient position below is (2 × own colour + this sum) / 10, which stays
        // within 0–1.
        float SumOfColors = BodyColor + HeadColor + LegColor + ArmColor + TailColor + WingColor + HornColor + EyeColor;

        // Head
        var HeadSpline = _head.spline;
        // Clearing first matters because points are then inserted at indices 0, 1, 2 and so on.
        // Points left over from the previous build would otherwise remain in the outline.
        HeadSpline.Clear();

        // The head points come from Functions.Vector2ArrayLerp over the matching min and max
        // slices, with HeadSize as the third argument.
        Vector2[] HeadPointsPositions = Functions.Vector2ArrayLerp(_minSizePositions[4..9], _maxSizePositions[4..9], HeadSize);

        HeadSpline.InsertPointAt(0, HeadPointsPositions[0]);
        HeadSpline.SetTangentMode(0, ShapeTangentMode.Continuous);
        // Each point's left tangent is the previous point's position and its right tangent is the
        // next point's, both scaled by _curviness × HeadShape. The first point wraps to the last
        // point for its left tangent, and the last point wraps to the first for its right tangent.
        HeadSpline.SetLeftTangent(0, HeadPointsPositions[^1] * _curviness * HeadShape);
        HeadSpline.SetRightTangent(0, HeadPointsPositions[1] * _curviness * HeadShape);

        for (int i = 1; i < HeadPointsPositions.Length - 1; i++)
        {
            HeadSpline.InsertPointAt(i, HeadPointsPositions[i]);
            HeadSpline.SetTangentMode(i, ShapeTangentMode.Continuous);
            HeadSpline.SetLeftTangent(i, HeadPointsPositions[i - 1] * _curviness * HeadShape);
            HeadSpline.SetRightTangent(i, HeadPointsPositions[i + 1] * _curviness * HeadShape);
        }

        HeadSpline.InsertPointAt(HeadPointsPositions.Length - 1, HeadPointsPositions[^1]);
        HeadSpline.SetTangentMode(HeadPointsPositions.Length - 1, ShapeTangentMode.Continuous);
        HeadSpline.SetLeftTangent(HeadPointsPositions.Length - 1, HeadPointsPositions[^2] * _curviness * HeadShape);
        HeadSpline.SetRightTangent(HeadPointsPositions.Length - 1, HeadPointsPositions[0] * _curviness * HeadShape);

        // Example: HeadColor 0.5 with every other colour at 0.5 gives a sum of 4, so (1 + 4) / 10
        // = 0.5 on the head gradient.
        float Colorvalue = (HeadColor * 2 + SumOfColors) / 10;
        _head.gameObject.GetComponent<SpriteShapeRenderer>().color = _headGradient.Evaluate(Colorvalue);

        // Horns
        _leftHorn.gameObject.transform.localPosition = HeadPointsPositions[0] + new Vector2(0.2f, 0f);

        // The left horn has just been placed on head point 0, shifted 0.2 to the right. Its three
        // points use the same wrap-around tangent rule as the head, driven by HornSize and
        // HornShape.
        var LeftHornSpline = _leftHorn.spline;
        LeftHornSpline.Clear();

        Vector2[] LeftHornPointsPositions = Functions.Vector2ArrayLerp(_minSizePositions[51..54], _maxSizePositions[51..54], HornSize);

        LeftHornSpline.InsertPointAt(0, LeftHornPointsPositions[0]);
        LeftHornSpline.SetTangentMode(0, ShapeTangentMode.Continuous);
        LeftHornSpline.SetLeftTangent(0, LeftHornPointsPositions[^1] * _curviness * HornShape);
        LeftHornSpline.SetRightTangent(0, LeftHornPointsPositions[1] * _curviness * HornShape);

        for (int i = 1; i < LeftHornPointsPositions.Length - 1; i++)
        {
            LeftHornSpline.InsertPointAt(i, LeftHornPointsPositions[i]);
            LeftHornSpline.SetTangentMode(i, ShapeTangentMode.Continuous);
            LeftHornSpline.SetLeftTangent(i, LeftHornPointsPositions[i - 1] * _curviness * HornShape);
            LeftHornSpline.SetRightTangent(i, LeftHornPointsPositions[i + 1] * _curviness * HornShape);
        }

        LeftHornSpline.InsertPointAt(LeftHornPointsPositions.Length - 1, LeftHornPointsPositions[^1]);
        LeftHornSpline.SetTangentMode(LeftHornPointsPositions.Length - 1, ShapeTangentMode.Continuous);
        LeftHornSpline.SetLeftTangent(LeftHornPointsPositions.Length - 1, LeftHornPointsPositions[^2] * _curviness * HornShape);
        LeftHornSpline.SetRightTangent(LeftHornPointsPositions.Length - 1, LeftHornPointsPositions[0] * _curviness * HornShape);

        // Both horns share one tint computed from HornColor and the colour sum.
        Colorvalue = (HornColor * 2 + SumOfColors) / 10;
        _leftHorn.gameObject.GetComponent<SpriteShapeRenderer>().color = _hornGradient.Evaluate(Colorvalue);
        _rightHorn.gameObject.GetComponent<SpriteShapeRenderer>().color = _hornGradient.Evaluate(Colorvalue);

        // The right horn sits on head point 1, shifted 0.2 to the left, so it moves with HeadSize
        // through the head points.
        _rightHorn.gameObject.transform.localPosition = HeadPointsPositions[1] + new Vector2(-0.2f, 0f);

        var RightHornSpline = _rightHorn.spline;
        RightHornSpline.Clear();

        Vector2[] RightHornPointsPositions = Functions.Vector2ArrayLerp(_minSizePositions[54..57], _maxSizePositions[54..57], HornSize);

        RightHornSpline.InsertPointAt(0, RightHornPointsPositions[0]);
        RightHornSpline.SetTangentMode(0, ShapeTangentMode.Continuous);
        RightHornSpline.SetLeftTangent(0, RightHornPointsPositions[^1] * _curviness * HornShape);
        RightHornSpline.SetRightTangent(0, RightHornPointsPositions[1] * _curviness * HornShape);

        for (int i = 1; i < RightHornPointsPositions.Length - 1; i++)
        {
            RightHornSpline.InsertPointAt(i, RightHornPointsPositions[i]);
            RightHornSpline.SetTangentMode(i, ShapeTangentMode.Continuous);
            RightHornSpline.SetLeftTangent(i, RightHornPointsPositions[i - 1] * _curviness * HornShape);
            RightHornSpline.SetRightTangent(i, RightHornPointsPositions[i + 1] * _curviness * HornShape);
        }

        RightHornSpline.InsertPointAt(RightHornPointsPositions.Length - 1, RightHornPointsPositions[^1]);
        RightHornSpline.SetTangentMode(RightHornPointsPositions.Length - 1, ShapeTangentMode.Continuous);
        RightHornSpline.SetLeftTangent(RightHornPointsPositions.Length - 1, RightHornPointsPositions[^2] * _curviness * HornShape);
        RightHornSpline.SetRightTangent(RightHornPointsPositions.Length - 1, RightHornPointsPositions[0] * _curviness * HornShape);

        // Eyes
        _leftEye.localScale = new Vector2(1f, (EyeShape + 4) / 5) * (EyeSize + 3) * 0.15f;
        // Both eyes get width factor 1 and height factor (EyeShape + 4) / 5, which is 0.8–1.0.
        // Both are then multiplied by (EyeSize + 3) × 0.15, which is 0.45–0.6. For example,
        // EyeSize 1 with EyeShape 0 gives (0.6, 0.48).
        _rightEye.localScale = new Vector2(1f, (EyeShape + 4) / 5) * (EyeSize + 3) * 0.15f;

        // Eyebrows tilt by (EyeShape − 0.5) × 20 degrees, from −10 to +10. The right one is
        // mirrored so the pair stays symmetric.
        _leftEyebrow.localRotation = Quaternion.Euler(0, 0, (EyeShape - 0.5f) * 20);
        _rightEyebrow.localRotation = Quaternion.Euler(0, 0, (0.5f - EyeShape) * 20);

        Colorvalue = (EyeColor * 2 + SumOfColors) / 10;
        _leftEyeColor.color = _eyeGradient.Evaluate(Colorvalue);
        // The right eye samples its gradient lower by EyeColor × 0.1, clamped to 0–1. With
        // EyeColor 1 and all other colours 0, the left eye reads 0.3 and the right eye 0.2.
        _rightEyeColor.color = _eyeGradient.Evaluate(Mathf.Clamp01(Colorvalue - EyeColor * 0.1f));
    }

    /// <summary>
    /// In every part array, index 0 is size, index 1 is shape and index 2 is colour, so each array
    /// read here needs at least three entries. Head and horn shape are clamped to 0.3–0.7 and every
    /// other value to 0–1, keeping gradient positions and tangent scales in range before
    /// CreateDemon rebuilds the parts.
    /// </summary>
    public void CreateDemonFromKoefficients(float[] body, float[] head, float[] leg, float[] arm, float[] tail, float[] wing, float[] horn, float[] eye, float[] mouth)
    {
        BodyColor = Mathf.Clamp01(body[2]);
        HeadSize = Mathf.Clamp01(head[0]);
        HeadShape = Mathf.Clamp(head[1], 0.3f, 0.7f);
        HeadColor = Mathf.Clamp01(head[2]);
        LegColor = Mathf.Clamp01(leg[2]);
        ArmColor = Mathf.Clamp01(arm[2]);
        TailColor = Mathf.Clamp01(tail[2]);
        WingColor = Mathf.Clamp01(wing[2]);
        HornSize = Mathf.Clamp01(horn[0]);
        HornShape = Mathf.Clamp(horn[1], 0.3f, 0.7f);
        HornColor = Mathf.Clamp01(horn[2]);
        EyeSize = Mathf.Clamp01(eye[0]);
        EyeShape = Mathf.Clamp01(eye[1]);
        EyeColor = Mathf.Clamp01(eye[2]);

        CreateDemon();
    }
}
