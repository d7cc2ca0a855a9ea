public class LineSegment
{
    public readonly IntVector Start, End;

    public LineSegment(int _sx, int _sy, int _ex, int _ey)
    {
        Start = new IntVector(_sx, _sy);
        End   = new IntVector(_ex, _ey);
    }

    public override string ToString()
    {
        return string.Format("{0} - {1}", Start, End);
    }

    /// <summary>
    /// Hashes the text form, so equal segments give equal hashes as long as IntVector formats equal
    /// points alike.
    /// </summary>
    public override int GetHashCode()
    {
        return ToString().GetHashCode();
    }

    public override bool Equals(object obj)
    {
        var other = obj as LineSegment;
        return other != null && Start.Equals(other.Start) && End.Equals(other.End);
    }

    /// <summary>
    /// Determines if this sements intersects with another vector.
    /// Intersect meaning one vector 'crosses' over the other at any
    /// point on the line other then the start and the end points
    ///     |--check--|
    /// ----------------------
    /// |      |      |
    /// |check |      |
    /// ----------------------
    ///        |      |
    /// ----------------------
    /// |      |      |
    /// |      |check |
    /// ----------------------
    /// |      |      |
    ///     |--check--|
    /// </summary>
    /// <param name="_other">other segment to check</param>
    /// <param name="_point">optional output, null if true or if there's an error, the interesect point if true and not error</param>
    /// <returns>if the line segment intersets the other</returns>
    public bool Intersects(LineSegment _other, out IntVector _point)
    {
        // Solves p + t r = q + u s, where the intersection lies within both segments when t and u
        // are between 0 and 1.
        var p = Start;
        var q = _other.Start;
        var r = End - p;
        var s = _other.End - q;

        var r_cross_s = r.Cross(s);
        var q_minus_p_cross_r = (_other.Start - Start).Cross(r);
        _point = null;
        // Both cross products zero means the segments are collinear; they intersect when the
        // projection of one start falls within the other, and _point stays null.
        if (r_cross_s == 0 && q_minus_p_cross_r == 0)
        {
            if ((0 <= (q - p) * r && (q - p) * r <= r*r) || (0 <= (p - q) * s && (p-q)*s <= s*s))
                return true;
            
            return false;
        }
        // Parallel and not collinear never meet.
        if(r_cross_s == 0 && q_minus_p_cross_r != 0)
        {
            return false;
        }

        float t = (q - p).Cross(s) / (float)r_cross_s;
        float u = (q - p).Cross(r) / (float)r_cross_s;

        if (r_cross_s != 0 && 0 <= t && t <= 1 && 0 <= u && u <= 1)
        {
            _point = new IntVector(UnityEngine.Mathf.RoundToInt(p.x + t * r.x), UnityEngine.Mathf.RoundToInt(p.y + t * r.y));
            return true;
        }
        return false;
    }
}
