/*
 * Runs the results overlay after a round. Start plays the results music and a fading cheer and
 * parks three banners off to the left. After the curtain delay it slides them in one after
 * another: earn, free gift, then win-a-prize. The earn banner appears only when online and the
 * earn counter has run out. The free-gift banner shows a countdown, and the prize banner keeps
 * polling the coin count. Update handles Escape and unlocks the free gift when its countdown ends.
 * The navigation actions close the curtains, destroy this overlay and then change scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using YieldInstructionSpace;
using System;
using System.Linq;
using UnityEngine.SocialPlatforms;

public class BResultsCallback : BUICallback 
{
	/// <summary>
	/// Set while an ad or a gift is running so Escape cannot leave the screen. It is static, so
	/// Start clears it each time.
	/// </summary>
	public static bool FreezeBackButton = false;
    /// <summary>
    /// BResultsScoreTexts waits the same time, so the score count-up starts together with the
    /// banners.
    /// </summary>
    public const float WaitForCurtainsTime = 1.2f;
	private const float bannerTweenTime = .5f;
	private const float delayBetweenBanners = .3f;
	
	public static BResultsCallback Instance { get; private set; }
	public GameObject EarnBanner;
	public GameObject FreeBanner;
	public GameObject WinAPrizeBanner;
	public GameObject FreeGiftIcon;
	public GameObject ReadyBanner;
	public GameObject NotReadyBanner;
	public GameObject[] EarnCoinImages;
	public GameObject[] EarnGiftImages;
	public AudioClip CrowdSmallCheerSound;
	
	/// <summary>
	/// Lets a repeated ad-finished callback give only one reward.
	/// </summary>
	private bool justGaveReward = false;
	/// <summary>
	/// Chosen in Start when the earn banner shows. It decides which images appear and what
	/// GetItemForEarnGift receives.
	/// </summary>
	private bool earnCoins = false;
	private BLoadingScreen loadingScreen;
	private RectTransform earnRT;
	private RectTransform freeRT;
	private RectTransform winAPrizeRT;
	private Vector2 earnOriginalPos;
	private Vector2 freeOriginalPos;
	private Vector2 winAPrizeOriginalPos;
	private Text timerText;
	/// <summary>
	/// Set once the prize overlay exists. While it is set, Escape no longer sends the player home.
	/// </summary>
	private GameObject winAPrizeInstance = null;
	private bool didGoHome = false;

	/// <summary>
	/// Android loads its own prefab variant. The caller receives the new instance.
	/// </summary>
	public static GameObject SpawnResultsScreen()
	{
		string prefabPath;
		if (Application.platform == RuntimePlatform.Android)
        	prefabPath = "Prefabs/UI/ResultsOverlayCanvasANDROID";
		else
			prefabPath = "Prefabs/UI/ResultsOverlayCanvas";
		GameObject resultsPrefab = Resources.Load<GameObject>(prefabPath);
        GameObject resultsScreen = Instantiate(resultsPrefab) as GameObject;
		return resultsScreen;
	}

	private void disableEarnBanner()
	{
		var selections = EarnBanner.GetComponentsInChildren<Selectable>();
		foreach (var item in selections)
		{
			item.interactable = false;
		}
	}

	/// <summary>
	/// Remaining time is the current tier's wait minus the time since the last free gift. For
	/// example, a 4 h wait with 2 h 30 m elapsed leaves 1 h 30 m, shown as hours and minutes. Under
	/// an hour it shows minutes and seconds. Returns true once nothing remains.
	/// </summary>
	private bool updateTimerTextAndCheckIfDone()
	{
		TimeSpan ts = GiftSpawner.HoursTillFreeGift[GiftSpawner.FreeGiftWaitTier] - (DateTime.UtcNow - GiftSpawner.TimeSinceLastFreeGift);
		int hrs = ts.Hours;
		int mins = ts.Minutes;
		int secs = ts.Seconds;

		if (hrs > 0)
			timerText.text = string.Format("Free  Gift  in  {0}h  {1}m", hrs, mins);
		else
			timerText.text = string.Format("Free  Gift  in  {0}m  {1}s", mins, secs);

		return ts.TotalSeconds <= 0;
	}
	private void enableFreeGiftBanner()
	{
		FreeGiftIcon.SetActive(true);
		var selections = FreeBanner.GetComponentsInChildren<Selectable>();
		foreach (var item in selections)
		{
			item.interactable = true;
		}
		timerText.text = "Free Gift!                   ";
	}
	/// <summary>
	/// Locks the buttons at once. When a gift was just spawned it waits one second, then refreshes
	/// the timer and hides the icon. Hiding the icon lets Update resume the countdown check.
	/// </summary>
	private IEnumerator disableFreeGiftBanner(bool _waitForGiftSpawn)
	{
		var selections = FreeBanner.GetComponentsInChildren<Selectable>();
		foreach (var item in selections)
		{
			item.interactable = false;
		}
		yield return new WaitForSeconds(_waitForGiftSpawn ? 1 : 0);
		updateTimerTextAndCheckIfDone();
		
		FreeGiftIcon.SetActive(false);
	}
	/// <summary>
	/// Re-runs itself every 0.1 s. With 200 or more coins the ready banner shows. Below that, the
	/// not-ready banner shows the coins still missing, e.g. 150 coins shows 50. When no badge, skin
	/// or trail is left, the banner's parent is destroyed. The loop then stops, because ReadyBanner
	/// compares equal to null.
	/// </summary>
	private IEnumerator updateWinAPrize()
	{
		if (GiftDecider.AnyBadgesRemaining || GiftDecider.AnySkinsRemaining || GiftDecider.AnyTrailsRemaining)
		{
			if (Player.CoinCount < 200)
			{
				ReadyBanner.SetActive(false);
				NotReadyBanner.SetActive(true);
				// Single throws unless exactly one child Text has this name.
				var text = NotReadyBanner.GetComponentsInChildren<Text>().Single(ch => ch.name == "CointCountText");
				text.text = (200 - Player.CoinCount).ToString();
			}
			else
			{
				ReadyBanner.SetActive(true);
				NotReadyBanner.SetActive(false);
			}		
		}
		else
		{
			Transform winAPrizeBannerTransform = ReadyBanner.transform.parent;
			Destroy(winAPrizeBannerTransform.gameObject);
		}
		yield return new WaitForSeconds(0.1f);
		if (ReadyBanner != null)
			StartCoroutine(updateWinAPrize());
	}
	
	/// <summary>
	/// Places the canvas on the UI camera, in the UI sorting layer, one unit in front. It also
	/// caches the timer text before Start and Update need it.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		var canvas = GetComponent<Canvas>();
		canvas.worldCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
		canvas.sortingLayerName = "UI";
		canvas.planeDistance = 1;
		timerText = FreeBanner.GetComponentInChildren<Text>();
	}

	private IEnumerator Start()
	{
		FreezeBackButton = false;
		Instance = this;
		loadingScreen = GameObject.FindObjectOfType<BLoadingScreen>();

		//Music
		StartCoroutine(BAudioManager.Instance.PlayMusic(BAudioManager.Instance.ResultsSong, null, 0f, 0.4f));
		AudioSource cheerAS = BAudioManager.Instance.CreateAndPlayAudio(CrowdSmallCheerSound, false, 0, AudioType.Sfx, 0);
		// The cheer rises to 0.2 over 0.4 s, then fades to silence over the rest of the clip.
		iTween.AudioTo(cheerAS.gameObject, iTween.Hash("volume", .2f, "time", .4f));
		iTween.AudioTo(cheerAS.gameObject, iTween.Hash("volume", 0f, "time", cheerAS.clip.length - .4f, "delay", .4f));
		
		//Tween ui in
		earnRT = EarnBanner.GetComponent<RectTransform>();
		// Stores each banner's designed position, then shifts it 1500 units left so the in-tweens
		// can slide it back.
		earnOriginalPos = earnRT.anchoredPosition;
		freeRT = FreeBanner.GetComponent<RectTransform>();
		freeOriginalPos = freeRT.anchoredPosition;
		winAPrizeRT = WinAPrizeBanner.GetComponent<RectTransform>();
		winAPrizeOriginalPos = winAPrizeRT.anchoredPosition;
		earnRT.anchoredPosition += new Vector2(-1500, 0);
		freeRT.anchoredPosition += new Vector2(-1500, 0);
		winAPrizeRT.anchoredPosition += new Vector2(-1500, 0);
		
		// Nothing slides in until the curtains have had time to open.
		yield return new WaitForSeconds(WaitForCurtainsTime);

		// The callback runs when the connectivity check finishes, which may be after the other
		// banners start. The earn counter is decremented only when online. The banner stays hidden
		// while the result is above zero.
		StartCoroutine(BInternetConnection.IsInternetAvailable((isConnected) => {
			if (!isConnected || GiftSpawner.DecrementRoundsSinceLastEarnOpportunity() > 0)
			{
				disableEarnBanner();
				EarnBanner.SetActive(false);
			}
			else
			{
				// With nothing left to unlock, the reward is always coins. Otherwise it is coins
				// 70% of the time and a gift the rest.
				if (!GiftDecider.AnySkinsRemaining && !GiftDecider.AnyTrailsRemaining && !GiftDecider.AnyBadgesRemaining)
					earnCoins = true;
				else
					earnCoins = UnityEngine.Random.Range(0f, 1f) <= 0.7f ? true : false;
				
				foreach (var item in EarnCoinImages)
				{
					item.SetActive(earnCoins);
				}
				foreach (var item in EarnGiftImages)
				{
					item.SetActive(!earnCoins);
				}	
				tweenEarnBannerInOut(true);
			}
		}));
		// While the current tier's wait has not passed, the banner starts locked with a live
		// countdown.
		if (DateTime.UtcNow - GiftSpawner.TimeSinceLastFreeGift < GiftSpawner.HoursTillFreeGift[GiftSpawner.FreeGiftWaitTier])
		{
			StartCoroutine(disableFreeGiftBanner(false));
		}
		yield return new WaitForSeconds(delayBetweenBanners);
		tweenFreeBannerInOut(true);

		// Prize polling starts one banner delay before the prize banner slides in.
		StartCoroutine(updateWinAPrize());
		yield return new WaitForSeconds(delayBetweenBanners);
		tweenWinAPrizeBannerInOut(true);
	}

	private void OnDestroy()
	{
		Instance = null;
	}
	
	/// <summary>
	/// While the gift icon is hidden, the countdown text is refreshed every frame. At zero the
	/// banner unlocks, and showing the icon stops this check.
	/// </summary>
	private void Update()
	{
		// Escape goes home unless it is frozen or the prize overlay is open.
		if (!FreezeBackButton && Input.GetKeyDown(KeyCode.Escape) && winAPrizeInstance == null)
			GoHome();

		//FREE GIFT TIMER
		if (!FreeGiftIcon.activeInHierarchy && updateTimerTextAndCheckIfDone())
		{
			enableFreeGiftBanner();
		}

	}

	/// <summary>
	/// Sliding in runs from 1500 left to the stored position with an overshooting ease. Sliding out
	/// runs from the stored position to 1500 right. iTween delivers each value to
	/// updateEarnBannerPos by name on this object.
	/// </summary>
	private void tweenEarnBannerInOut(bool _in)
	{
		iTween.ValueTo(earnRT.gameObject, iTween.Hash(
			"from", _in ? new Vector2(-1500f, earnRT.anchoredPosition.y) : earnOriginalPos, 
			"to", _in ? earnOriginalPos : new Vector2(1500, earnRT.anchoredPosition.y), 
			"easetype", _in ? iTween.EaseType.easeOutBack : iTween.EaseType.easeInBack, 
			"time", bannerTweenTime, 
			"onupdatetarget", gameObject, 
			"onupdate", "updateEarnBannerPos"));
	}

	private void updateEarnBannerPos(Vector2 _pos)
	{
		earnRT.anchoredPosition = _pos;
	}

	private void tweenFreeBannerInOut(bool _in)
	{
		iTween.ValueTo(freeRT.gameObject, iTween.Hash(
			"from", _in ? new Vector2(-1500f, freeRT.anchoredPosition.y) : freeOriginalPos, 
			"to", _in ? freeOriginalPos : new Vector2(1500, freeRT.anchoredPosition.y), 
			"easetype", _in ? iTween.EaseType.easeOutBack : iTween.EaseType.easeInBack, 
			"time", bannerTweenTime, 
			"onupdatetarget", gameObject, 
			"onupdate", "updateFreeBannerPos"));
	}

	private void updateFreeBannerPos(Vector2 _pos)
	{
		freeRT.anchoredPosition = _pos;
	}

	private void tweenWinAPrizeBannerInOut(bool _in)
	{
		// updateWinAPrize may already have destroyed the prize banner, in which case no tween
		// starts.
		if (winAPrizeRT != null)
		{
			iTween.ValueTo(winAPrizeRT.gameObject, iTween.Hash(
			"from", _in ? new Vector2(-1500f, winAPrizeRT.anchoredPosition.y) : winAPrizeOriginalPos, 
			"to", _in ? winAPrizeOriginalPos : new Vector2(1500, winAPrizeRT.anchoredPosition.y), 
			"easetype", _in ? iTween.EaseType.easeOutBack : iTween.EaseType.easeInBack, 
			"time", bannerTweenTime, 
			"onupdatetarget", gameObject, 
			"onupdate", "updateWinAPrizeBannerPos"));
			}
	}

	private void updateWinAPrizeBannerPos(Vector2 _pos)
	{
		winAPrizeRT.anchoredPosition = _pos;
	}

	public void RestartGame()
	{
		StartCoroutine(closeCurtainsAndPerformAction(BGameStateManager.RestartGame));
	}

	/// <summary>
	/// Keeps Escape and the button from starting the closing sequence twice.
	/// </summary>
	public void GoHome()
	{
		if (!didGoHome)
		{
			didGoHome = true;
			StartCoroutine(closeCurtainsAndPerformAction(() => BGameStateManager.GoToTitle()));
		}
	}

	public void GoToCollection()
	{
		StartCoroutine(closeCurtainsAndPerformAction(BGameStateManager.GoToCollection));
	}

	/// <summary>
	/// Resets the earn counter and locks the earn banner so each opportunity is used once. When ads
	/// are skipped for debugging, the reward is granted at once. Otherwise the scene is hidden,
	/// audio muted and buttons disabled, and OnAdWatched undoes all of that.
	/// </summary>
	public void PlayEarnAd()
	{
		FreezeBackButton = true;
		GiftSpawner.ResetRoundsSinceLastEarnOpportunity();
		disableEarnBanner();
		if (!BDebugCallback.SkipAds)
		{
			AdHelper.DisableRendering();
			BAudioManager.Instance.ForceMuteForAds(true);
			DisableAllButtons();

			FreeWheelController.instance.RequestPrerollAd();            

		}
		else
			OnAdWatched();
	}

	/// <summary>
	/// Restores what PlayEarnAd hid and slides the earn banner out. A quarter second later it
	/// spawns the coins or gift chosen in Start.
	/// </summary>
	public void OnAdWatched()
	{
		if (!justGaveReward)
		{
			AdHelper.EnableRendering();
			justGaveReward = true;
			EnableAllButtons();
			BAudioManager.Instance.ForceMuteForAds(false);

			tweenEarnBannerInOut(false);

			StartCoroutine(waitForSpawnGift());

		}
	}

	/// <summary>
	/// The banner locks right away and its timer refreshes after one second, which gives the gift
	/// event time to spawn.
	/// </summary>
	public void PlayFreeGift()
	{
		FreezeBackButton = true;
		GiftSpawner.ResetTimeSinceLastFreeGift();
		StartCoroutine(disableFreeGiftBanner(true));
		BGiftEvent.SpawnGiftEvent(GiftSpawner.GetItemForFreeGift());
	}

	public void PlayWinAPrize()
	{
		StartCoroutine(waitForWinAPrize());
	}

	public void OpenAchievements()
	{
		BUpsightManager.Instance.CallGameCenterEvent();
		Social.ShowAchievementsUI();
	}

	public void OpenLeaderboards()
	{
		BUpsightManager.Instance.CallGameCenterEvent();
		Social.ShowLeaderboardUI();
	}
	
	private IEnumerator waitForSpawnGift()
	{
		yield return new WaitForSeconds(0.25f);
		BGiftEvent.SpawnGiftEvent(GiftSpawner.GetItemForEarnGift(earnCoins));
	}

	/// <summary>
	/// Loads the prize prefab before closing the curtains. Behind them it destroys the banner,
	/// which also ends the polling loop, and creates the overlay. It then opens the curtains again.
	/// </summary>
	private IEnumerator waitForWinAPrize()
	{
		GameObject winAPrizePrefab = Resources.Load<GameObject>("Prefabs/UI/WinAPrizeOverlayCanvas");

		//close curtains
		BLoadingScreen loading = GameObject.FindObjectOfType<BLoadingScreen>();
		yield return StartCoroutine(loading.CloseCurtains());

		//destroy banner
		Transform winAPrizeBannerTransform = ReadyBanner.transform.parent;
		Destroy(winAPrizeBannerTransform.gameObject);
		//instantiate prefab
		winAPrizeInstance = Instantiate(winAPrizePrefab) as GameObject;

		//open curtains
		yield return StartCoroutine(loading.OpenCurtains());
	}

	private IEnumerator waitForFakeAdTime()
	{
		yield return new WaitForSeconds(1);
		FreeWheelController.instance.OnFreeWheelMessage("SHOW_ENDED");
	}

	/// <summary>
	/// Makes sure the loading screen is active before closing its curtains. Destroy takes effect at
	/// the end of the frame, so the action still runs from this coroutine.
	/// </summary>
	private IEnumerator closeCurtainsAndPerformAction(Action _action)
	{
		loadingScreen.gameObject.SetActive(true);
		BAudioManager.Instance.StopMusic(1f);
		yield return StartCoroutine(loadingScreen.CloseCurtains());

		Destroy(gameObject);
		_action();
	}
}
