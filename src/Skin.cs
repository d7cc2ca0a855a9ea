/// <summary>
/// Names are character prefab names under Prefabs/Characters and are saved.
/// </summary>
public enum Skin
{
    Gumball = 0
}
