/*
 * Runs a full-screen overlay that opens a gift, pays out its reward and then tears itself down.
 * SpawnGiftEvent loads and instantiates the overlay prefab and records which gift item it pays
 * out. Start fades in the background, flies the slime to the centre and pops the gift in. OpenGift
 * runs waitForOpenGift, which squashes the gift and calls giveGift to credit coins or unlock a
 * badge, skin or trail, then shows the buttons. Dismiss, called directly or through EquipNow, runs
 * animateEverythingOut, which sets isExiting, shrinks everything, fades the background and
 * destroys the overlay. iTween reaches the private update methods through name strings in its
 * onupdate options, so renaming one means changing those strings too.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class BGiftEvent : MonoBehaviour
{
    private const float waitForStartTime = 0.5f;
    /// <summary>
    /// Sets the slime fly-in time and also the pop-in and most pop-out times of the buttons and
    /// unlock text, so changing it retimes all of them.
    /// </summary>
    private const float flyInSlimeTime = 0.25f;

	public Canvas MainCanvas;

    // Backgrounds
    public GameObject Background;
    /// <summary>
    /// Cached in Awake; its alpha is driven only through updateBgAlpha, from 0 to 1 on entry and
    /// back to 0 on exit.
    /// </summary>
    private CanvasGroup bgCanvasGroup;

    // SLIME!
    public RectTransform FlyingSlimeTrans;
    public GameObject SlimeBacking;
    public GameObject[] SlimeDrips;

    // GIGT!
    public GameObject GiftObject;
    /// <summary>
    /// The first CanvasGroup on GiftObject or its children, faded from 0 to 0.85 while the gift is
    /// being opened.
    /// </summary>
    private CanvasGroup giftHighlightCanvasGroup;
    /// <summary>
    /// Assigned by SpawnGiftEvent after Awake has run but before Start, and read only in giveGift
    /// to choose the payout.
    /// </summary>
    private GiftSpawner.GiftItem itemToYield;

    // Loooot!
    public GameObject YieldContainer;
    public Text YieldCoinText;
    public GameObject YieldCoinImage;
    public Text YieldUnlockText;
    public GameObject RaysObject;

    // Interactables!
    public Button OpenButton;
    public GameObject DoneButton;
    public GameObject EquipNowButton;
    /// <summary>
    /// Set in giveGift only for badge, skin and trail rewards; it stays null for coins, which keeps
    /// the Equip Now button hidden.
    /// </summary>
    private Action equipNowAction;
    /// <summary>
    /// Set at the start of animateEverythingOut and checked by animateYieldContainer, so no new
    /// container tween is queued once the exit has begun.
    /// </summary>
    private bool isExiting;

    // Sounds!
    public AudioClip SplatSfx;
    public AudioClip StretchSfx;
    public AudioClip OpenSfx;

    // Effects!
    public ParticleSystem UnlockGiftPfx;
    public ParticleSystem CoinGiftPfx;

	/// <summary>
	/// Instantiate runs the new overlay's Awake at once, but Start waits for a later frame, so the
	/// item assigned here is already in place when the sequence starts.
	/// </summary>
	public static GameObject SpawnGiftEvent(GiftSpawner.GiftItem _item)
	{
		GameObject prefab = Resources.Load<GameObject> ("Prefabs/UI/GiftEventOverlayCanvas");
		GameObject overlay = Instantiate<GameObject> (prefab);
		overlay.GetComponent<BGiftEvent>().itemToYield = _item;
		return overlay;
	}

	private void Awake()
	{
		// Needs an active object tagged UICamera that has a Camera; the canvas renders through it
		// on the UI sorting layer, one unit in front of it.
		this.MainCanvas.worldCamera = GameObject.FindGameObjectWithTag ("UICamera").GetComponent<Camera> ();
		this.MainCanvas.sortingLayerName = "UI";
		this.MainCanvas.planeDistance = 1f;

        bgCanvasGroup = Background.GetComponent<CanvasGroup>();
        giftHighlightCanvasGroup = GiftObject.GetComponentInChildren<CanvasGroup>();
	}

    /// <summary>
    /// Runs as a coroutine. Its waits use scaled time, but the background fade is set to ignore
    /// time scale.
    /// </summary>
    private IEnumerator Start()
    {
        // pause to settle back into gameplay
        yield return new WaitForSeconds(waitForStartTime);

        // start everything off gray and drippy!
        BAudioManager.Instance.CreateAndPlayAudio(SplatSfx);
        // Drives the background alpha from 0 to 1 over 0.2 s through updateBgAlpha, whatever the
        // time scale.
        iTween.ValueTo(Background, iTween.Hash(new object[]{
            "from",             0f,
            "to",               1f,
            "onupdatetarget",   gameObject,
            "onupdate",         "updateBgAlpha",
            "easetype",         iTween.EaseType.linear,
            "time",             0.2f,
            "ignoretimescale",  true
        }));

        // yoink! 
        iTween.ValueTo(FlyingSlimeTrans.gameObject, iTween.Hash(new object[]{
            "from",             FlyingSlimeTrans.anchoredPosition,
            "to",               Vector2.zero,
            "onupdatetarget",   gameObject,
            "onupdate",         "updateFlyingSlimePos",
            "easetype",         iTween.EaseType.linear,
            "time",             flyInSlimeTime
        }));
        // Waiting the same flyInSlimeTime as the tween lets the slime reach anchored position zero
        // before it is hidden and swapped for the backing and gift.
        yield return new WaitForSeconds(flyInSlimeTime);

        // pSLIME! reveal the gift and make it all wiggly
        FlyingSlimeTrans.gameObject.SetActive(false);
        // Both are set to zero scale before they are activated, so they grow from nothing rather
        // than showing one frame at full size.
        SlimeBacking.transform.localScale = Vector3.zero;
        GiftObject.transform.localScale = Vector3.zero;
        SlimeBacking.SetActive(true);
        GiftObject.SetActive(true);
        iTween.ScaleTo(SlimeBacking, iTween.Hash(new object[]{
            "scale",    Vector3.one,
            "time",     0.3f,
            "easetype", iTween.EaseType.easeOutBack
        }));
        // The gift starts 0.15 s after the backing, so it lands on a backing that has already
        // grown.
        iTween.ScaleTo(GiftObject, iTween.Hash(new object[]{
            "scale",    Vector3.one,
            "time",     0.3f,
            "delay",    0.15f,
            "easetype", iTween.EaseType.easeOutBack
        }));
        // The wobble starts at 0.4 s, slightly before the gift's delayed scale-in (0.15 + 0.3 =
        // 0.45 s) ends. Rotation and scale are separate tweens, so they run side by side.
        yield return new WaitForSeconds(0.4f);
        // Ping-pongs the z rotation between its current value and -5 degrees, 1.2 s each way,
        // until the gift is deactivated.
        iTween.RotateTo(GiftObject, iTween.Hash(new object[]{
            "z",        -5,
            "time",     1.2f,
            "easetype", iTween.EaseType.easeInOutSine,
            "looptype", iTween.LoopType.pingPong
        }));
        // Each drip stretches to a random y scale of 1.2 to 1.4 over a random 4 to 10 s, so no two
        // drips grow alike; animateEverythingOut sets them back to unit scale.
        foreach(GameObject drip in SlimeDrips) {
            iTween.ScaleTo(drip, iTween.Hash(new object[]{
                "y",        UnityEngine.Random.Range(1.2f, 1.4f),
                "time",     UnityEngine.Random.Range(4f, 10f),
                "easetype", iTween.EaseType.easeOutSine
            }));
        }
    }

    //////// ANIMATION LAND //////// ANIMATION LAND /////////
    
    private void updateBgAlpha(float _alpha)
    {
        // Called every frame by the background ValueTo tweens in Start and animateEverythingOut.
        bgCanvasGroup.alpha = _alpha;
    }

    /// <summary>
    /// Called every frame by the 1.5 s highlight fade in waitForOpenGift.
    /// </summary>
    private void updateGiftHighlightAlpha(float _alpha)
    {
        giftHighlightCanvasGroup.alpha = _alpha;
    }

    private void updateGiftContainerAlpha(float _alpha)
    {
    }

    /// <summary>
    /// Called every frame by the slime fly-in tween, moving the slime from its authored position to
    /// zero.
    /// </summary>
    private void updateFlyingSlimePos(Vector2 _pos)
    {
        FlyingSlimeTrans.anchoredPosition = _pos;
    }

    //////// BUTTON PRESS LAND //////// BUTTON PRESS LAND /////////

    public void OpenGift()
    {
        // waitForOpenGift disables the button at once, so a second press cannot start a second
        // payout.
        StartCoroutine(waitForOpenGift());
    }

    public void Dismiss()
    {
        StartCoroutine(animateEverythingOut());
    }

    public void EquipNow()
    {
        // Reachable only after waitForOpenGift has shown EquipNowButton, which it does only when
        // equipNowAction is set. The save comes after the equip, so the equipped state is stored
        // before the exit starts.
        equipNowAction();
        SaveLoadManager.Save();
        Dismiss();
    }

    //////// WAIT FOR GIFT LAND //////// WAIT FOR GIFT LAND ////////

    private void giveGift()
    {
        // Collapses the reward container so that animateYieldContainer can grow it from zero.
        YieldContainer.transform.localScale = Vector3.zero;
        // Shows the coin text and image, plays the coin particles and saves at once. For example,
        // Coin50 shows "50" and takes CoinCount from 120 to 170.
        Action<int> giveCoin = delegate(int x) {
            YieldCoinText.gameObject.SetActive(true);
            YieldCoinImage.SetActive(true);
            YieldCoinText.text = x.ToString();
            CoinGiftPfx.Play();
            Player.CoinCount += (uint)x;
            SaveLoadManager.Save();
        };
        // Shows the unlock text and plays its particles, then runs the item-specific delegate that
        // builds the image and records the unlock, then saves.
        Action<Action> giveUnlock = delegate(Action _giftGiver) {
            YieldUnlockText.gameObject.SetActive(true);
            UnlockGiftPfx.Play();
            _giftGiver();
            SaveLoadManager.Save();
        };
        // StartCoroutine runs animateYieldContainer up to its first wait right here, so the rays
        // and scale tweens are already started before the switch fills in the reward.
        StartCoroutine(animateYieldContainer());
        // An item with no matching case grants nothing and leaves equipNowAction null, so only the
        // rays and the empty container animate.
        switch(itemToYield) {
            case GiftSpawner.GiftItem.Coin15:
                giveCoin(15);
                break;
            case GiftSpawner.GiftItem.Coin50:
                giveCoin(50);
                break;
            case GiftSpawner.GiftItem.Coin100:
                giveCoin(100);
                break;
            case GiftSpawner.GiftItem.Coin200:
                giveCoin(200);
                break;
            case GiftSpawner.GiftItem.Badge:
                // GiftDecider picks the badge. Its enum name completes the prefab path, for
                // example Prefabs/UI/Boosts/ followed by that name.
                BoostBadge unlockedBadge = GiftDecider.UnlockRandomBadge();
                giveUnlock(delegate(){
                    GameObject badgePrefab = Resources.Load<GameObject>(
                        "Prefabs/UI/Boosts/"+unlockedBadge.ToString());
                    makeUnlockImage(badgePrefab);
                    Player.UnlockBadge(unlockedBadge);
                });
                // Captures the same local as the unlock delegate, so Equip Now acts on the badge
                // that was shown.
                equipNowAction = delegate() {
                    Player.EquipBadgeIfUnlocked(unlockedBadge);
                };
                break;
            case GiftSpawner.GiftItem.Skin:
                Skin unlockedSkin = GiftDecider.UnlockRandomSkin();
                giveUnlock(delegate(){
                    GameObject skinPrefab = Resources.Load<GameObject>(
                        "Prefabs/UI/Characters/"+unlockedSkin.ToString());
                    makeUnlockImage(skinPrefab);
                    Player.UnlockSkin(unlockedSkin);
                });
                equipNowAction = delegate() {
                    Player.EquipSkinIfUnlocked(unlockedSkin);
                };
                break;
            case GiftSpawner.GiftItem.Trail:
                Trail unlockedTrail = GiftDecider.UnlockRandomTrail();
                giveUnlock(delegate(){
                    GameObject trailPrefab = Resources.Load<GameObject>(
                        "Prefabs/UI/Trails/"+unlockedTrail.ToString());
                    makeUnlockImage(trailPrefab);
                    Player.UnlockTrail(unlockedTrail);
                });
                equipNowAction = delegate() {
                    Player.EquipTrailIfUnlocked(unlockedTrail);
                };
                break;
        }
    }

    /// <summary>
    /// The prefab must be a UI element with a RectTransform and, on its root, a BCollectionItemInfo
    /// whose Name becomes the unlock label.
    /// </summary>
    private void makeUnlockImage(GameObject _prefab)
    {
        GameObject element = Instantiate<GameObject>(_prefab);
        // SetParent keeps the world transform by default, so the anchors, position and scale are
        // reset below to centre the element at unit local scale.
        element.transform.SetParent(YieldContainer.transform);
        RectTransform tf = element.GetComponent<RectTransform>();
        tf.anchorMin = new Vector2(0.5f, 0.5f);
        tf.anchorMax = new Vector2(0.5f, 0.5f);
        tf.anchoredPosition = new Vector2(0f, 0f);
        tf.localScale = new Vector3(1f, 1f, 1f);

        // Each Image under the new element gets a 0.01 s alpha cross-fade toward 255 that ignores
        // time scale.
        foreach(Image img in element.GetComponentsInChildren<Image>()) {
            img.CrossFadeAlpha(255, 0.01f, true);
        }

        YieldUnlockText.text = element.GetComponent<BCollectionItemInfo>().Name;
    }

    private IEnumerator waitForOpenGift()
    {
        // Disabling the Button component stops further clicks while the open sequence runs.
        if(OpenButton) {
            OpenButton.enabled = false;
        }

        // OPEN IT OPEN IT OPEN IT OPEN IT!
        BAudioManager.Instance.CreateAndPlayAudio(StretchSfx);
        // With no GiftObject the whole open-and-give step is skipped and no reward is granted, but
        // the achievement report and the buttons still follow.
        if(GiftObject) {
            // A 1.6 s z shake runs alongside two chained squashes: first to x 0.95, y 1.1 over 0.5
            // s, then to x 1.1, y 0.95 over the next second.
            iTween.ShakeRotation(GiftObject, iTween.Hash(new object[]{
                "z",    10f,
                "time", 1.6f
            }));
            iTween.ScaleTo(GiftObject, iTween.Hash(new object[]{
                "y",        1.1f,
                "x",        0.95f,
                "time",     0.5f,
                "easeType", iTween.EaseType.easeOutQuad
            }));
            iTween.ScaleTo(GiftObject, iTween.Hash(new object[]{
                "y",        0.95f,
                "x",        1.1f,
                "time",     1f,
                "delay",    0.5f,
                "easeType", iTween.EaseType.easeInOutQuad
            }));

            iTween.ValueTo(GiftObject, iTween.Hash(new object[]{
                "from",             0f,
                "to",               0.85f,
                "onupdatetarget",   gameObject,
                "onupdate",         "updateGiftHighlightAlpha",
                "easetype",         iTween.EaseType.linear,
                "time",             1.5f
            }));
            // The 1.5 s wait matches the highlight fade and both squashes (0.5 + 1.0 s), so the
            // reward is granted just as the build-up ends.
            yield return new WaitForSeconds(1.5f);

            // and fade it all out!
            giveGift();
            BAudioManager.Instance.CreateAndPlayAudio(OpenSfx);
            // The gift swells to twice its size while its images fade out over 0.3 s. The 0.4 s
            // wait then lets the swell finish before the gift is deactivated.
            iTween.ScaleTo(GiftObject, iTween.Hash(new object[]{
                "y",        2f,
                "x",        2f,
                "time",     0.4f,
                "easeType", iTween.EaseType.easeOutQuad
            }));
            foreach(Image img in GiftObject.GetComponentsInChildren<Image>()) {
                img.CrossFadeAlpha(0f, 0.3f, true);
            }
            yield return new WaitForSeconds(0.4f);
            GiftObject.SetActive(false);
        }
        // Reports 100 percent progress on this achievement every time a gift is opened.
        BGameCenterManager.ReportProgress(GameCenterConstants.AchFirstGift, 100);

        // show answer options!
        if(EquipNowButton && equipNowAction != null) {
            EquipNowButton.transform.localScale = Vector3.zero;
            EquipNowButton.SetActive(true);
            iTween.ScaleTo(EquipNowButton, iTween.Hash(new object[]{
                "scale",    Vector3.one,
                "time",     flyInSlimeTime,
                "easetype", iTween.EaseType.easeOutBack
            }));
            yield return new WaitForSeconds(flyInSlimeTime);
            // The Animator is turned on only after the pop-in time has passed.
            // animateEverythingOut turns it off again before the scale-out tweens.
            EquipNowButton.GetComponent<Animator>().enabled = true;
        }

        // The Done button is always shown, after the Equip Now button when that one appears.
        DoneButton.transform.localScale = Vector3.zero;
        DoneButton.SetActive(true);
        iTween.ScaleTo(DoneButton, iTween.Hash(new object[]{
            "scale",    Vector3.one,
            "time",     flyInSlimeTime,
            "easetype", iTween.EaseType.easeOutBack
        }));
        yield return new WaitForSeconds(flyInSlimeTime);
        DoneButton.GetComponent<Animator>().enabled = true;
    }

    /// <summary>
    /// The rays turn one full revolution every 5 s without stopping. The container grows from zero
    /// to 1.4 after a 0.1 s delay, settles to 1.2 over 1 s, then pulses between 1.2 and 1.3.
    /// </summary>
    private IEnumerator animateYieldContainer()
    {
        YieldUnlockText.gameObject.transform.localScale = Vector3.zero;
        RaysObject.SetActive(true);
        iTween.RotateBy(RaysObject, iTween.Hash(new object[]{
            "z",        1,
            "time",     5.0,
            "looptype", iTween.LoopType.loop,
            "easetype", iTween.EaseType.linear
        }));
        iTween.ScaleTo(YieldUnlockText.gameObject, iTween.Hash(new object[]{
            "scale",    Vector3.one,
            "time",     0.3f,
            "easetype", iTween.EaseType.easeOutBack
        }));
        
        iTween.ScaleTo(YieldContainer, iTween.Hash(new object[]{
            "scale",    Vector3.one * 1.4f,
            "time",     0.3f,
            "delay",    0.1f,
            "easetype", iTween.EaseType.easeOutQuad
        }));
        yield return new WaitForSeconds(0.6f);
        // Each later step checks isExiting, so a Dismiss during the 0.6 s or 1 s waits leaves no
        // new tween running against the exit shrink.
        if(!isExiting) {
            iTween.ScaleTo(YieldContainer, iTween.Hash(new object[]{
                "scale",    Vector3.one * 1.2f,
                "time",     1f,
                "easetype", iTween.EaseType.easeInOutSine
            }));
            yield return new WaitForSeconds(1);
        }
        if(!isExiting) {
            iTween.ScaleTo(YieldContainer, iTween.Hash(new object[]{
                "scale",    Vector3.one * 1.3f,
                "time",     1f,
                "looptype", iTween.LoopType.pingPong,
                "easetype", iTween.EaseType.easeInOutSine
            }));
        }
    }

    /// <summary>
    /// The exit takes about 1 s: the buttons shrink first, the Equip Now button 0.15 s later; at
    /// 0.4 s the backing, container and text shrink; at 0.7 s the background fades; at 1.0 s the
    /// overlay is destroyed.
    /// </summary>
    private IEnumerator animateEverythingOut()
    {
        // Set first so that any pending step in animateYieldContainer sees it.
        isExiting = true;
        DoneButton.GetComponent<Button>().interactable = false;
        EquipNowButton.GetComponent<Button>().interactable = false;
        DoneButton.GetComponent<Animator>().enabled = false;
        EquipNowButton.GetComponent<Animator>().enabled = false;
        iTween.ScaleTo(DoneButton, iTween.Hash(new object[]{
            "scale",    Vector3.zero,
            "time",     flyInSlimeTime,
            "easetype", iTween.EaseType.easeInBack
        }));
        iTween.ScaleTo(EquipNowButton, iTween.Hash(new object[]{
            "scale",    Vector3.zero,
            "time",     flyInSlimeTime,
            "delay",    0.15f,
            "easetype", iTween.EaseType.easeInBack
        }));
        yield return new WaitForSeconds(0.4f);
        iTween.ScaleTo(SlimeBacking, iTween.Hash(new object[]{
            "scale",    Vector3.zero,
            "time",     0.5f,
            "easetype", iTween.EaseType.easeInBack
        }));

        // Stopping the container's tweens removes the endless pulse so it cannot fight the shrink
        // to zero.
        iTween.Stop(YieldContainer);
        iTween.ScaleTo(YieldContainer, iTween.Hash(new object[]{
            "scale",    Vector3.zero,
            "time",     0.5f,
            "easetype", iTween.EaseType.easeInBack
        }));
        iTween.ScaleTo(YieldUnlockText.gameObject, iTween.Hash(new object[]{
            "scale",    Vector3.zero,
            "time",     flyInSlimeTime,
            "easetype", iTween.EaseType.easeInBack
        }));
        
        yield return new WaitForSeconds(0.3f);

        // fade out the background
        iTween.ValueTo(Background, iTween.Hash(new object[]{
            "from",             1f,
            "to",               0f,
            "onupdatetarget",   gameObject,
            "onupdate",         "updateBgAlpha",
            "easetype",         iTween.EaseType.linear,
            "time",             0.2f,
            "ignoretimescale",  true
        }));
        yield return new WaitForSeconds(0.3f);
        foreach(GameObject drip in SlimeDrips) {
            drip.transform.localScale = Vector3.one;
        }
        RaysObject.SetActive(false);
        // Destroy takes effect at the end of the frame, so the line after it still runs in this
        // step.
        Destroy(gameObject);

        // Restored back button
        BResultsCallback.FreezeBackButton = false;
    }
}
