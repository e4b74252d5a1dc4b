/// <summary>
/// Thirteen body parts, from Body through Mouth, as enum values.
/// </summary>
public enum VisiblePart
{
    Body,
    Head,
    LeftLeg,
    RightLeg,
    LeftArm,
    RightArm,
    Tail,
    LeftWing,
    RightWing,
    LeftHorn,
    RightHorn,
    Eye,
    Mouth
}
