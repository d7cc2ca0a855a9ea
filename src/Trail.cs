/// <summary>
/// Names are collection prefab names and are saved.
/// </summary>
public enum Trail
{
    None = 0,
    Classic
}
