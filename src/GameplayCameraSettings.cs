/*
 * Sizes the gameplay grid from the main camera's tk2dCamera native resolution. If that lookup
 * throws, for example because there is no main camera, it falls back to 2048 high by 1152 wide.
 */
using UnityEngine;

public static class GameplayCameraSettings
{
    public const int BlockColumnsPerScreen = 6;

    public static int TargetHeight
    {
        get
        {
            try
            {
                var res = Camera.main.GetComponent<tk2dCamera>().NativeResolution;
                return (int)res.y;
            }
            catch
            {
                return 2048;
            }
        }
    }

    public static int TargetWidth
    {
        get
        {
            try
            {
                var res = Camera.main.GetComponent<tk2dCamera>().NativeResolution;
                return (int)res.x;
            }
            catch
            {
                return 1152;
            }
        }
    }

    public static int BlockSize { get { return TargetWidth / BlockColumnsPerScreen; } }
    /// <summary>
    /// With the fallback, BlockSize is 1152/6 = 192, and rows are 6*2048/1152 = 10 after integer
    /// division.
    /// </summary>
    public static int BlockRowsPerScreen { get { return (BlockColumnsPerScreen * TargetHeight) / TargetWidth; } }
}
