/// <summary>
/// Names are the Resources folder names of each environment's prefabs and audio.
/// </summary>
public enum GameEnvironment
{
    Grass,
    Ice,
    Lava,
    Space,
    Secret
}
