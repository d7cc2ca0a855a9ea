/// <summary>
/// An integer grid point or offset. Equality is by value; the text form "(x, y)" feeds the hashes.
/// </summary>
public class IntVector
{
    public readonly int x;
    public readonly int y;

    public IntVector(int _x, int _y)
    {
        x = _x;
        y = _y;
    }

    public static IntVector operator +(IntVector _a, IntVector _b)
    {
        return new IntVector(_a.x + _b.x, _a.y + _b.y);
    }

    public static IntVector operator -(IntVector _a, IntVector _b)
    {
        return new IntVector(_a.x - _b.x, _a.y - _b.y);
    }

    public static IntVector operator *(int _scale, IntVector _v)
    {
        return new IntVector(_scale * _v.x, _scale * _v.y);
    }

    /// <summary>
    /// Dot product.
    /// </summary>
    public static int operator *(IntVector _a, IntVector _b)
    {
        return _a.x * _b.x + _a.y * _b.y;
    }

    /// <summary>
    /// The z of the 3D cross product: positive when _other turns counter-clockwise from this.
    /// </summary>
    public int Cross(IntVector _other)
    {
        return x * _other.y - y * _other.x;
    }

    public override bool Equals(object obj)
    {
        IntVector v = obj as IntVector;
        return v != null && v.x == x && v.y == y;
    }

    public override int GetHashCode()
    {
        return ToString().GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("({0}, {1})", x, y);
    }
}
