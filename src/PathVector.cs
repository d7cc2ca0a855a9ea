using System.Collections.Generic;
using UnityEngine;

public class PathVector
{
    public readonly LinkedList<IntVector> Path;
    public readonly Direction Direction;

    public PathVector(Direction _dir)
    {
        Direction = _dir;
        Path      = new LinkedList<IntVector>();
    }

    public override string ToString()
    {
        const string separator = " :: ";
        var sb = new System.Text.StringBuilder();
        foreach (IntVector point in Path)
        {
            sb.Append(point.ToString());
            sb.Append(separator);
        }
        // Trims the trailing separator; an empty path gives an empty string.
        if (sb.Length >= separator.Length)
            sb.Remove(sb.Length - separator.Length, separator.Length);
        return sb.ToString();
    }

    /// <summary>
    /// Add to the path the given vector given that it is a valid neighbor of the already
    /// placed vectors
    /// </summary>
    /// <param name="_vec">vector to add</param>
    /// <returns>true if successful</returns>
    public bool AddToPath(IntVector _vec)
    {
        //taking into account joystick input(diagonals can still be done)
        if (_vec == null)
            return false;

        // The first point is accepted with no neighbour check.
        if (Path.Count == 0)
        {
            Path.AddLast(_vec);
            return true;
        }

        var lastPoint = Path.Last.Value;

        // Accepts any of the eight surrounding cells, diagonals included, and also a repeat of the
        // last point.
        if (Mathf.Abs(lastPoint.x - _vec.x) <= 1 && Mathf.Abs(lastPoint.y - _vec.y) <= 1)
        {
            Path.AddLast(_vec);
            return true;
        }

        return false;
    }

    public bool AddToPath(int _x, int _y)
    {
        return AddToPath(new IntVector(_x, _y));
    }

    public bool ContainsPoint(IntVector _vec)
    {
        return ContainsPoint(_vec.x, _vec.y);
    }

    public bool ContainsPoint(int _x, int _y)
    {
        return Path.Contains(new IntVector(_x, _y));
    }
}
