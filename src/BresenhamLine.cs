using System;

public static class BresenhamLine
{
    /// <summary>
    /// Plots each cell of the line from (_x0, _y0) to (_x1, _y1), both ends included, one cell per
    /// step along the longer axis. Plotting stops early when _plot returns false.
    /// </summary>
    public static void Line(int _x0, int _y0, int _x1, int _y1, Func<int, int, bool> _plot)
    {
        int dx = Math.Abs(_x1 - _x0), dy = -Math.Abs(_y1 - _y0);
        int sx = _x0 < _x1 ? 1 : -1, sy = _y0 < _y1 ? 1 : -1;
        int err = dx + dy;
        while (_plot(_x0, _y0) && (_x0 != _x1 || _y0 != _y1))
        {
            int e2 = 2 * err;
            if (e2 >= dy)
            {
                err += dy;
                _x0 += sx;
            }
            if (e2 <= dx)
            {
                err += dx;
                _y0 += sy;
            }
        }
    }
}
