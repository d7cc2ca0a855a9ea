/// <summary>
/// Declared in the global namespace, so it hides UnityEngine.AudioType in the game's scripts.
/// </summary>
public enum AudioType
{
    Sfx,
    Music
}
