/*
 * Controls the title screen. The Start coroutine swings the spotlight, drops the logo in with
 * bounce tweens and scales in the play button, then launches the agreement or sponsor overlay
 * before removing the input blocker. The buttons open a web view for the legal pages, check
 * connectivity before firing the more-games event, or close the curtains and move on to gameplay
 * or the collection. The web view, BlackBG backdrop and disablingWebView flag are shared by the
 * open, dismiss, pause and destroy paths. A page that fails to load is replaced by one read from
 * backupURL in streaming assets.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BTitleCallback : BUICallback {
    public GameObject BlackBG;
    public GameObject InputBlocker;
    public GameObject AgreementPrefab;
    public GameObject SponsorBadgeOverlayPrefab;
    public GameObject InternetConnectionOverlayPrefab;
    public GameObject LogoParent;
    public GameObject PlayButton;
    public GameObject SpotLightAsset;
    public GameObject QuitConfirm;

    /// <summary>
    /// Tween timings, in seconds.
    /// </summary>
    const float lightRotationTime = 2f;
    const float startAnimsDelay = 0.6f;
    const float logoFallInTime = 1.3f;
    const float buttonScaleInDelay = 1f;
    const float buttonScaleInTime = 0.4f;

    UniWebView webView;
    BWidgetLauncher widgetLauncher;
    RectTransform logoParentRectTrans;
    Animator playButtonAnimator;
    /// <summary>
    /// Relative streaming-assets path that loadFromFile uses when the remote page fails; each Open
    /// method overwrites it.
    /// </summary>
    string backupURL = "privacypolicy.html#textBox_priv_a.html";
    /// <summary>
    /// Blocks overlapping hide and destroy calls while a dismissal is running; it is held during
    /// the 0.3 s slide-out and during the pause teardown.
    /// </summary>
    bool disablingWebView;

    /// <summary>
    /// base.Awake loads the shared button sounds before this class caches its components.
    /// </summary>
    protected override void Awake() {
    	base.Awake();
        widgetLauncher = GetComponent<BWidgetLauncher>();
    	logoParentRectTrans = LogoParent.GetComponent<RectTransform>();
        playButtonAnimator = PlayButton.GetComponent<Animator>();
    }

    IEnumerator Start() {
        // Rotates the spotlight to z = 30 and back without end (ping-pong), taking 2 s for each
        // leg.
        iTween.RotateTo(SpotLightAsset,
            iTween.Hash("z", 30f,
                "time", lightRotationTime,
                "looptype", iTween.LoopType.pingPong,
                "easetype", iTween.EaseType.easeInOutSine,
                "onupdatetarget", gameObject));
        yield return new WaitForSeconds(startAnimsDelay);

        // start off screen
        Vector2 logoEndingPos = logoParentRectTrans.anchoredPosition;
        // Places the logo at anchored y = 1200 with x unchanged, so it starts above the view; its
        // designed position is kept in logoEndingPos.
        logoParentRectTrans.anchoredPosition = new Vector2(logoParentRectTrans.anchoredPosition.x, 1200f);
        LogoParent.SetActive(true);

        // fall in logo
        playButtonAnimator.enabled = false;
        // The animator stays off while the scale tween drives the button from zero, and it is
        // re-enabled once the tween has ended.
        PlayButton.transform.localScale = Vector3.zero;
        PlayButton.SetActive(true);
        // These three chained tweens all feed updateLogoPos. The logo falls to 20 below rest in
        // 0.91 s (1.3 × 0.7), rises to 10 above in 0.208 s starting at 0.91 s, then settles in
        // 0.182 s starting at 1.118 s, finishing at 1.3 s.
        iTween.ValueTo(LogoParent, iTween.Hash( "from", logoParentRectTrans.anchoredPosition, "to", logoEndingPos + new Vector2(0, -20), "time", logoFallInTime * 0.7f, "easetype", iTween.EaseType.easeOutQuad, "onupdatetarget", gameObject, "onupdate", "updateLogoPos"));
        iTween.ValueTo(LogoParent, iTween.Hash( "from", logoEndingPos + new Vector2(0, -20), "to", logoEndingPos + new Vector2(0, 10), "time", logoFallInTime * 0.32f / 2f, "delay", logoFallInTime * 0.7f, "easetype", iTween.EaseType.easeInOutQuad, "onupdatetarget", gameObject, "onupdate", "updateLogoPos"));
        iTween.ValueTo(LogoParent, iTween.Hash( "from", logoEndingPos + new Vector2(0, 10), "to", logoEndingPos, "time", logoFallInTime * 0.28f / 2f, "delay", logoFallInTime * 0.7f + logoFallInTime * 0.32f / 2, "easetype", iTween.EaseType.easeInOutQuad, "onupdatetarget", gameObject, "onupdate", "updateLogoPos"));

        // Scales the play button from 0 to 1 through updatePlayButtonScale: it starts after 1 s,
        // lasts 0.4 s and uses easeOutBack, which overshoots before settling.
        iTween.ValueTo(PlayButton, iTween.Hash( "from", 0f, "to", 1f, "delay", buttonScaleInDelay, "time", buttonScaleInTime, "easetype", iTween.EaseType.easeOutBack, "onupdatetarget", gameObject, "onupdate", "updatePlayButtonScale"));

        // Waits 1.4 s, which matches the end of the button tween.
        yield return new WaitForSeconds(buttonScaleInDelay + buttonScaleInTime);
        playButtonAnimator.enabled = true;
        yield return new WaitForSeconds(0.5f - 0.6f);// account for start delay
        // The agreement takes priority. The sponsor overlay opens only when the agreement is seen,
        // the overlay is not, and a boost image is mapped; these are the same conditions that
        // overlay's own Start checks.
        if (!Player.HasSeenAgreement) {
            widgetLauncher.WidgetPrefab = AgreementPrefab;
            widgetLauncher.LaunchWidget();
        } else if (!Player.HasSeenSponsorBadgeOverlay && BSponsorshipManager.ImageMapping != null && BSponsorshipManager.ImageMapping["boost"] != null) {
            widgetLauncher.WidgetPrefab = SponsorBadgeOverlayPrefab;
            widgetLauncher.LaunchWidget();
        }
        // Input is unblocked after the intro even when an overlay has just been launched.
        InputBlocker.SetActive(false);
    }

    // enforce android backkey
    void Update() {
        // Backdrop and back-key handling wait until the agreement has been seen.
        if (!Player.HasSeenAgreement) return;
        // Unity's overloaded == treats a destroyed web view as null, so the backdrop is hidden
        // once destroyWebView has run.
        if (webView == null && BlackBG.activeSelf) {
            BlackBG.SetActive(false);
        } else if (Input.GetKeyDown(KeyCode.Escape)) {
            if (!OverlayInstantiater.HasObjectInView) {
                // Swaps the launcher's prefab to the quit confirmation, then restores the previous
                // prefab so other launches keep theirs.
                GameObject _origPrefab = widgetLauncher.WidgetPrefab;
                widgetLauncher.WidgetPrefab = QuitConfirm;
                widgetLauncher.LaunchWidget();
                widgetLauncher.WidgetPrefab = _origPrefab;
            } else {
                // When an overlay is showing, back closes it instead of offering to quit.
                OverlayInstantiater.TransitionOutCurrentOverlay(false);
            }
        }
    }

    void OnApplicationPause(bool lostFocus) {
        // Unity passes true when the app pauses. An open web view is then torn down at once rather
        // than through the 0.3 s slide-out coroutine.
        if (lostFocus && webView != null && !disablingWebView) {
            disablingWebView = true;
            webView.Hide(false, UniWebViewTransitionEdge.Bottom, 0.3f);
            BlackBG.SetActive(false);
            destroyWebView();
            disablingWebView = false;
        }
    }

    /// <summary>
    /// Tween callbacks that iTween invokes by the names given in "onupdate" on the onupdatetarget
    /// object.
    /// </summary>
    void updateLogoPos(Vector2 _pos) { logoParentRectTrans.anchoredPosition = _pos; }
    void updateLogoRot(float _rot) { logoParentRectTrans.Rotate(Vector3.forward, _rot); }
    void updateLogoScale(float _scale) { logoParentRectTrans.localScale = Vector3.one * _scale; }
    void updatePlayButtonScale(float _scale) { PlayButton.transform.localScale = Vector3.one * _scale; }

    void OnDestroy() {
        // Removes the web view and unsubscribes its handler when the title screen goes away.
        destroyWebView();
    }

    public void PlayGame() {
        BUpsightManager.Instance.CallPlayEvent();
        StartCoroutine(closeCurtainAndTransition());
    }

    public void FireUpsightOptions() {
        BUpsightManager.Instance.CallOptionsEvent();
    }

    public void OpenMoreGames() {
        // The connectivity check runs as a coroutine and reports through this callback. Without
        // internet, the connection overlay opens in place of the event, and the launcher keeps
        // that prefab afterwards.
        StartCoroutine(BInternetConnection.IsInternetAvailable(
            isConnected=>{
                if (isConnected) {
                    Debug.Log("Has Internet");
                    BUpsightManager.Instance.CallMoreGamesEvent();
                } else {
                    Debug.Log("Does Not Have Internet");
                    widgetLauncher.WidgetPrefab = InternetConnectionOverlayPrefab;
                    widgetLauncher.LaunchWidget();
                }
            }
        ));
    }

    public void OpenPrivacyPolicy() {
        // Destroying any existing view first means only one view stays subscribed to
        // OnLoadComplete.
        if (webView != null) {
            destroyWebView();
        }
        
        webView = createWebView();
        // Fallback page that loadFromFile opens if the remote load fails.
        backupURL = "privacypolicy.html#textBox_priv_a";

        BUpsightManager.Instance.CallPrivacyEvent();

        webView.url = "http://www.studio.example/legal/priv_tou.html#textBox_priv_a";
        // The cache is cleared before loading so a stored copy is not shown; waitForSlideIn then
        // shows the backdrop 0.3 s after Show.
        webView.CleanCache();
        webView.Load();
        webView.Show();
        StartCoroutine(waitForSlideIn());
    }

    public void OpenTermsOfUse() {
        if (webView != null) {
            destroyWebView();
        }
        webView = createWebView();
        backupURL = "privacypolicy.html#textBox_tou_a";
        webView.url = "http://www.studio.example/legal/priv_tou.html#textBox_tou_a";
        webView.CleanCache();
        webView.Load();
        webView.Show();
        StartCoroutine(waitForSlideIn());
    }

    /// <summary>
    /// Slides the view out to the bottom over 0.3 s and hides the backdrop at once. waitForSlideOut
    /// destroys the view after the slide, and the flag ignores repeat taps until then.
    /// </summary>
    public void DismissWebView() {
        if (!disablingWebView) {
            disablingWebView = true;
            webView.Hide(false, UniWebViewTransitionEdge.Bottom, 0.3f);
            BlackBG.SetActive(false);
            StartCoroutine(waitForSlideOut());
        }
    }

    /// <summary>
    /// Handles the web view's OnLoadComplete event. On failure, the remote view is replaced with
    /// one that loads the bundled copy at backupURL.
    /// </summary>
    void OnLoadComplete(UniWebView _webView, bool _success, string _errorMessage) {
        if (_success) {
        } else {
            loadFromFile();
            Debug.Log("Something wrong in web view loading: " + _errorMessage);
        }
    }

    /// <summary>
    /// The new view subscribes to the same handler, so a failed local load comes back here and
    /// repeats this step.
    /// </summary>
    void loadFromFile() {
        destroyWebView();
        webView = createWebView();
        webView.url = UniWebViewHelper.streamingAssetURLForPath(backupURL);
        webView.Load();
        webView.Show();
    }

    /// <summary>
    /// Reuses a GameObject named "WebView" when one exists, and adds a new UniWebView component to
    /// it on every call.
    /// </summary>
    UniWebView createWebView() {
        GameObject webViewGameObject = GameObject.Find("WebView");
        if (webViewGameObject == null) {
            webViewGameObject = new GameObject("WebView");
        }
        UniWebView _webView = webViewGameObject.AddComponent<UniWebView>();

        // the real height of the webview is the height of the screen, but all "real" coordinates we're getting back are normalized to
        // the edge of the banner, so passing the width of the banner rather than the height for the insets is correct here
        int _area = (int)(Screen.height * 0.06f);
        // The top inset is 6% of screen height: for example, 1920 × 0.06 = 115.2, which truncates
        // to 115 px.
        _webView.insets = new UniWebViewEdgeInsets(_area, 0, 0, 0);
        _webView.SetShowSpinnerWhenLoading(true);
        // destroyWebView removes this subscription before destroying the component.
        _webView.OnLoadComplete += OnLoadComplete;
        return _webView;
    }

    /// <summary>
    /// Destroy removes only the component, so createWebView can reuse the WebView GameObject. The
    /// field keeps the destroyed reference, which Unity then compares as null.
    /// </summary>
    void destroyWebView() {
        if (webView != null) {
            webView.OnLoadComplete -= OnLoadComplete;
            Destroy(webView);
        }
    }

    /// <summary>
    /// Shows the dark backdrop 0.3 s after the web view is shown.
    /// </summary>
    IEnumerator waitForSlideIn() {
        yield return new WaitForSeconds(0.3f);
        BlackBG.SetActive(true);
    }

    IEnumerator waitForSlideOut() {
        yield return new WaitForSeconds(0.3f);
        destroyWebView();
        disablingWebView = false;
    }

    /// <summary>
    /// Fades the music out over 1 s and waits for the curtains. It then starts a run through
    /// RestartGame when tutorial generation is on, and opens the collection otherwise.
    /// </summary>
    IEnumerator closeCurtainAndTransition() {
        BLoadingScreen loading = FindObjectOfType<BLoadingScreen>();
        BAudioManager.Instance.StopMusic(1f);
        yield return StartCoroutine(loading.CloseCurtains());

        if (ChunkGenerator.GenerateTutorial) {
            BGameStateManager.RestartGame();
        } else {
            BGameStateManager.GoToCollection();
        }
    }
}
