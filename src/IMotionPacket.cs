/// <summary>
/// Marks the data holders of a block motion.
/// </summary>
public interface IMotionPacket
{
}
