/// <summary>
/// Ten flow states, from Title through GameOver.
/// </summary>
public enum GameState
{
    Title,
    Collection,
    Transition,
    Loading,
    Countdown,
    Gameplay,
    Tutorial,
    Story,
    Purgatory,
    GameOver
}
