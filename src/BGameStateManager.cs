/*
 * Holds the static game state and moves between scenes. It also runs the death sequence. The
 * player can die by being hit, through the hit events, or by going off screen, through the camera
 * event. Both paths go through one Purgatory guard. A hit death can offer a revive that depends on
 * a saved round counter, the player's connection and the score. An off-screen death always closes
 * the curtains and goes to game over. Several static methods start coroutines on the instance set
 * in Awake, so a live BGameStateManager must exist when they are called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class BGameStateManager : MonoBehaviour {
    public const int RoundsTillReviveOpportunity = 3;

    public AudioClip GameOverJingle;
    public AudioClip[] AnnouncerTakeHitVOClips;

    private BUIInputCallbackManager uiInputCallbackManager;

    /// <summary>
    /// Countdown, Purgatory and the menu states all block movement input.
    /// </summary>
    public static bool PlayerAllowedToPlay
    {
        get
        {
            return CurrentGameState == GameState.Tutorial || CurrentGameState == GameState.Gameplay;
        }
    }

    /// <summary>
    /// Static and reset in CleanUpGameplayWorld, so one revive offer at most is shown per round.
    /// </summary>
    public static bool hasSeenReviveThisRound;
    public static int RoundsSinceLastReviveOppurtunty { get; set; }
    /// <summary>
    /// Clamped at 0: a value of 1 becomes 0, and 0 stays 0. The new value is saved on every call.
    /// </summary>
    public static int DecrementRoundsSinceLastReviveOpportunity()
    {
        RoundsSinceLastReviveOppurtunty = Mathf.Max(RoundsSinceLastReviveOppurtunty - 1, 0);
        SaveLoadManager.Save();
        return RoundsSinceLastReviveOppurtunty;
    }

    public static void ResetRoundsSinceLastReviveOpportunity()
    {
        // Integer Random.Range excludes the upper bound, so with RoundsTillReviveOpportunity = 3
        // the counter becomes 1 or 2.
        RoundsSinceLastReviveOppurtunty = Random.Range(1, RoundsTillReviveOpportunity);
        SaveLoadManager.Save();
    }

    public static GameState CurrentGameState;

    private static BGameStateManager instance;

    public static bool hasSeenTitle = false;
		
    /// <summary>
    /// The UI callback manager is looked up in every state except Story, and the game-over path
    /// later uses it.
    /// </summary>
    void Awake()
	{
		instance = this;
        if (CurrentGameState != GameState.Story)
        {
            uiInputCallbackManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<BUIInputCallbackManager>();
        }
	}

	/// <summary>
	/// Saved data is loaded only when this starts on the title screen. The switch fades in for
	/// every state except Title, Loading, Tutorial and Gameplay.
	/// </summary>
	void Start()
	{
        if (CurrentGameState == GameState.Title)
            SaveLoadManager.Load();

        BCameraCreepAndFollow.HandleTargetOffScreen += onPlayerOffScreen;
		BIncomingBlockSpawner.HandleIncomingBlockHitPlayer += onPlayerHit;
		BHazard.HandleHazardHitPlayer += onPlayerHit;

		switch (CurrentGameState)
		{
			case GameState.Title:
				break;
			case GameState.Loading:
				break;
			case GameState.Tutorial:
				break;
			case GameState.Gameplay:
				break;
			default:
                BSceneManager.Instance.StartFadeInOnly();
				break;
		}
	}
		
	void OnDestroy()
	{
		// The events are static, so handlers must be removed before this object is gone.
		BCameraCreepAndFollow.HandleTargetOffScreen -= onPlayerOffScreen;
		BIncomingBlockSpawner.HandleIncomingBlockHitPlayer -= onPlayerHit;
		BHazard.HandleHazardHitPlayer -= onPlayerHit;

		instance = null;
	}
		
	/// <summary>
	/// lostFocus is true when the app pauses. Notifications are created then, and the pause menu
	/// opens during play or countdown. On resume, the notifications are cleared and the user is
	/// authenticated again.
	/// </summary>
	void OnApplicationPause(bool lostFocus)
	{
		if (lostFocus)
		{
			GameNotifications.CreateNotifications();
			if (PlayerAllowedToPlay || CurrentGameState == GameState.Countdown)
			{
				GameObject pauseButton = GameObject.FindGameObjectWithTag("PauseButton");
				if (pauseButton)
				{
					pauseButton.GetComponent<BUICallback>().OpenPauseMenu(pauseButton.GetComponent<BWidgetLauncher>());
				}
			}
		}
		else
		{
			GameNotifications.ClearNotifications();
			BGameCenterManager.AuthenticateGCUser();
		}
	}

	private void onPlayerHit(GameObject _source)
	{
		handlePlayerDied(true);
	}

	private void onPlayerHit()
	{
		handlePlayerDied(true);
	}

	private void onPlayerOffScreen()
	{
		handlePlayerDied(false);
	}

    public static void BeginNormalGameplay()
    {
        CurrentGameState = GameState.Gameplay;
        Player.LostShieldThisRound = false;
    }

    /// <summary>
    /// Waits for the special room to be destroyed before tearing down the rest of the world, then
    /// resets the per-run statics and the generation state.
    /// </summary>
    public static System.Collections.IEnumerator CleanUpGameplayWorld()
    {
        hasSeenReviveThisRound = false;
        yield return instance.StartCoroutine(World.DestroySpecialRoomWorld());
        World.Instance.DestroyWorld(); 
        BWorldRenderer worldRenderer = GameObject.FindObjectOfType<BWorldRenderer>();
        Destroy(worldRenderer);

        // Attach an audio listener to the scene to avoid unity errors
        instance.gameObject.AddComponent<AudioListener>();

        // Get rid of the playing background
        GameObject.FindObjectOfType<BBackgroundPicker>().DestroyCurrentBackground();

        BHazardSpawner.Reset();
        ScoreManager.Reset();
        Player.Reset();

        BGameplayLoading.isLoading = true;
        ChunkGenerator.SemanticZeroPoint = 0;
        PrefabCache.ClearCache();
    }

    public static void DebugRestart()
    {
        CurrentGameState = GameState.Title;
        BSceneManager.Instance.StartFade(cleanUpAndLoadGame, null);
    }

    private static System.Collections.IEnumerator cleanUpAndLoadGame()
    {
        yield return instance.StartCoroutine(CleanUpGameplayWorld());
        SceneManager.LoadScene("Gameplay");
    }

    public static void RestartGame()
    {
        CurrentGameState = GameState.Loading;

        EnvironmentManager.CurrentEnvironment = GameEnvironment.Grass;
        // Get rid of any cached assets that are sitting around so that we don't get a memory overflow when we load the next game
        Resources.UnloadUnusedAssets();
        SceneManager.LoadScene("Gameplay");
    }

    public static void GoToTitle(bool _doFade = true)
    {
        CurrentGameState = GameState.Title;
        if (_doFade)
        {
            BSceneManager.FadeToTitle();
        }
        else
        {
            SceneManager.LoadScene("Title");
        }

        // hasSeenTitle is static, so the title event fires only on the first title visit while it
        // stays false.
        if (!hasSeenTitle)
        {
            BUpsightManager.Instance.CallTitleScreenEvent();
            hasSeenTitle = true;
        }
    }

    public static void GoToCollection()
    {
        CurrentGameState = GameState.Collection;
        BSceneManager.FadeToCollection();
    }
	public static void GoToStory()
	{
		CurrentGameState = GameState.Story;
		BSceneManager.FadeToStory();
	}

    /// <summary>
    /// The save runs after the curtains close and before the scene reload.
    /// </summary>
    public static System.Collections.IEnumerator CloseCurtainAndRestartGame(BLoadingScreen _loading)
    {
        _loading.gameObject.SetActive(true);
        yield return instance.StartCoroutine(_loading.CloseCurtains());

        SaveLoadManager.Save();

        RestartGame();
    }

    /// <summary>
    /// Anything after this point does really nasty things with coroutines -- 
    /// Do NOT mark Game Over as a non-MonoBehaviour without fixing this!
    /// </summary>

    private void handlePlayerDied(bool _allowedToRevive)
    {
        // Prevent multiple pinings of "Player Died" while we're in Purgatory
        if (CurrentGameState != GameState.Purgatory)
        {
            // Purgatory is the guard, so later hits or off-screen events in the same death are
            // ignored.
            CurrentGameState = GameState.Purgatory;
            BInputManager.Instance.ClearQueue();
            BAudioManager.Instance.TogglePauseMusic();
            BAudioManager.Instance.CreateAndPlayAudio(GameOverJingle);
            StartCoroutine(playAnnouncerAudioWithDelay(AnnouncerTakeHitVOClips[Random.Range(0, AnnouncerTakeHitVOClips.Length)], 0.5f));
            StartCoroutine(doGameOverTransition(_allowedToRevive));
        }
    }

    private System.Collections.IEnumerator doGameOverTransition(bool _allowedToRevive)
    {
        BCameraShake.Instance.BigShake();
        Player.PlayerBlock.PlayerAnimator.Play("TakeHit");
        Vector3 originalPos = Player.PlayerBlock.PlayerGameObject.transform.position;
        // The player is lifted 100 units and bounces back to its original position over 0.5 s.
        Player.PlayerBlock.PlayerGameObject.transform.position += new Vector3(0, 100, 0);
        iTween.MoveTo(Player.PlayerBlock.PlayerGameObject,
            iTween.Hash("position", originalPos,
                        "easetype", iTween.EaseType.easeOutBounce,
                        "time", 0.5f));
        // The round counter drops only in rounds where no revive has been offered yet.
        if (!hasSeenReviveThisRound)
            DecrementRoundsSinceLastReviveOpportunity();

        yield return new WaitForSeconds(1f);

        // The hit path waits until something moves the state out of Purgatory. The off-screen path
        // closes the curtains and sets GameOver itself.
        if (_allowedToRevive)
        {
            StartCoroutine(initAndWaitForRevive());
            while (CurrentGameState == GameState.Purgatory)
                yield return null;
        }
        else
        {
            BLoadingScreen loading = GameObject.FindObjectOfType<BLoadingScreen>();
            yield return StartCoroutine(loading.CloseCurtains());
            CurrentGameState = GameState.GameOver;
        }

        // If the player chose not to revive, move to the game over state...
        if (CurrentGameState == GameState.GameOver)
        {
            if (Player.CurrentBoostBadge != null && Player.CurrentBoostBadge.IsFullyCharged)
            {
                Player.CurrentBoostBadge.DecrementUses();
            }
            BGameCenterManager.ResetEnvStreakBools();
            BAudioManager.Instance.StopMusic(0f);
            BAudioManager.Instance.StopAmbience();

            Destroy(GameObject.FindGameObjectWithTag("HUDCanvas"));
            Destroy(GameObject.FindGameObjectWithTag("InputCanvas"));

            uiInputCallbackManager.InitGameOverContainer();
        }
        // If they chose to revive, reinitialize all systems and resume gameplay...
        else if (CurrentGameState == GameState.Gameplay)
        {
            BAudioManager.Instance.TogglePauseMusic();

            Player.PlayerBlock.PlayerAnimator.Play("Idle");
            // Music paused on death is toggled back on here. The player then gets a BInvulnerable
            // component and is moved back to its grid position.
            StartCoroutine(Camera.main.GetComponent<BCameraCreepAndFollow>().RecenterCamera(0.5f));

            Player.PlayerBlock.PlayerGameObject.AddComponent<BInvulnerable>();
            iTween.MoveTo(Player.PlayerBlock.TransformHandle.gameObject,
                          iTween.Hash("position", PlayerBlock.PlayerToWorldSpace(Player.PlayerBlock.x, Player.PlayerBlock.y),
                                      "time", 0.5f));
        }
        else
        {
            Debug.LogError("GameState should have been either GameOver or Gameplay!!");
        }
    }

	private System.Collections.IEnumerator initAndWaitForRevive()
	{
        bool isConnected = true;
        // isConnected starts true and is overwritten by the callback before it is checked.
        yield return StartCoroutine(BInternetConnection.IsInternetAvailable((bool _isConnected) => { isConnected = _isConnected; }));
        if (isConnected && !hasSeenReviveThisRound)
        {
            // A revive is offered when the counter has reached 0, or when the player has seen a
            // first offer before and the current score is at least the best score. The state is
            // left for the widget's handling to change.
            if (RoundsSinceLastReviveOppurtunty <= 0 || ((Player.HasSeenFirstReviveOpp == true) && ScoreManager.CurrentScore >= ScoreManager.BestScore))
            {
                hasSeenReviveThisRound = true;
                // Trigger the widget
                BWidgetLauncher widgetLauncher = GetComponent<BWidgetLauncher>();
                yield return new WaitForSeconds(0.3f);
                widgetLauncher.LaunchWidget();
                yield break;
            }
        }

        // If it ain't gonna happen, might as well let the user go about their day...
        BLoadingScreen loading = GameObject.FindObjectOfType<BLoadingScreen>();
        yield return StartCoroutine(loading.CloseCurtains());
        CurrentGameState = GameState.GameOver;
	}

    private System.Collections.IEnumerator playAnnouncerAudioWithDelay(AudioClip _clip, float _delay)
    {
        yield return new WaitForSeconds(_delay);
        BAudioManager.Instance.CreateAndPlayAudio(_clip, false, 0.7f);
    }
}
