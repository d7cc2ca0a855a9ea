/// <summary>
/// Two kinds of motion, Float and AltJump.
/// </summary>
public enum MotionType
{
    Float,
    AltJump
}
