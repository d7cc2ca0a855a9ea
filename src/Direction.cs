/// <summary>
/// Two values, Left and Right, with no vertical or neutral member.
/// </summary>
public enum Direction
{
    Left,
    Right
}
