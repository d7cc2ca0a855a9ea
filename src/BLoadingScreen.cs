/*
 * Opens and closes a loading screen made of four curtain panels, two per side, along with a
 * loading text fade and an input blocker. All of its tweens ignore time scale, and its waits use
 * WaitForRealSecondsImpl. Start records each curtain's resting position, which CloseCurtains later
 * slides back to; if SlideOutImmediately is set, Start opens the curtains after 0.5 real seconds.
 * OpenCurtains fades the text, slides and tilts the curtains off the screen, then hides them and
 * the blocker. CloseCurtains reverses this, adding a damped wobble from doRotateInTweens. Callers
 * such as BOptionsCallback yield on these coroutines, so the coroutine lengths decide when the
 * caller's next step runs.
 */
using UnityEngine;
using System.Collections;

public class BLoadingScreen : MonoBehaviour
{
    /// <summary>
    /// When set, Start opens the curtains by itself; when clear, they stay closed until
    /// OpenCurtains is called.
    /// </summary>
    public bool SlideOutImmediately;

    public GameObject CurtainR2;
    public GameObject CurtainR1;
    public GameObject CurtainL1;
    public GameObject CurtainL2;

    public CanvasGroup LoadingTextCanvasGroup;
    public GameObject Blocker;

    /// <summary>
    /// Cached in Awake; the tween callbacks and both curtain coroutines read and write their
    /// anchored positions.
    /// </summary>
    private RectTransform r2RectTrans;
    private RectTransform r1RectTrans;
    private RectTransform l1RectTrans;
    private RectTransform l2RectTrans;

    private iTween.EaseType slideEaseType;
    /// <summary>
    /// Filled in Start, not Awake; CloseCurtains slides each curtain back to these points, and they
    /// stay at zero if Start has not yet run.
    /// </summary>
    private Vector2 r2StartPos;
    private Vector2 r1StartPos;
    private Vector2 l1StartPos;
    private Vector2 l2StartPos;

    /// <summary>
    /// Both lengths are in real seconds, because every tween here ignores time scale.
    /// </summary>
    private float slideInTime = 0.4f;
    private float textFadeTime = 0.2f;

    private void Awake()
    {
        r2RectTrans = CurtainR2.GetComponent<RectTransform>();
        r1RectTrans = CurtainR1.GetComponent<RectTransform>();
        l1RectTrans = CurtainL1.GetComponent<RectTransform>();
        l2RectTrans = CurtainL2.GetComponent<RectTransform>();
    }

    private IEnumerator Start()
    {
        // snapshot the current position for fly-in animations
        r2StartPos = r2RectTrans.anchoredPosition;
        r1StartPos = r1RectTrans.anchoredPosition;
        l1StartPos = l1RectTrans.anchoredPosition;
        l2StartPos = l2RectTrans.anchoredPosition;

        if(SlideOutImmediately) {
            // Yielding on the nested coroutine pauses Start for 0.5 real seconds. OpenCurtains
            // then runs on its own rather than being awaited.
            yield return StartCoroutine(BCoroutine.WaitForRealSecondsImpl(0.5f));
            StartCoroutine(OpenCurtains());
        }


        yield return null;
    }

    //////////// ANIMATION HANDLING //////////////////////

    private void updateR2AnchoredPosition(Vector2 _pos)
    {
        // The four anchored-position callbacks are called every frame by the slide tweens, found
        // through their name strings.
        r2RectTrans.anchoredPosition = _pos;
    }

    private void updateR1AnchoredPosition(Vector2 _pos)
    {
        r1RectTrans.anchoredPosition = _pos;
    }

    private void updateL1AnchoredPosition(Vector2 _pos)
    {
        l1RectTrans.anchoredPosition = _pos;
    }

    private void updateL2AnchoredPosition(Vector2 _pos)
    {
        l2RectTrans.anchoredPosition = _pos;
    }

    private void updateTextAlpha(float _alpha)
    {
        LoadingTextCanvasGroup.alpha = _alpha;
    }

    private void setBlockerActive()
    {
        Blocker.SetActive(true);
    }

    private void setBlockerInactive()
    {
        Blocker.SetActive(false);
    }

    private void setTextActive()
    {
        LoadingTextCanvasGroup.gameObject.SetActive(true);
    }

    private void setTextInactive()
    {
        // Used as the oncomplete callback of the text fade-out, so the text object turns off only
        // after reaching zero alpha.
        LoadingTextCanvasGroup.gameObject.SetActive(false);
    }

    private void stopAllTweens()
    {
        // Stops only the curtain tweens; the text fade lives on this object and is not touched.
        iTween.Stop(CurtainL1);
        iTween.Stop(CurtainL2);
        iTween.Stop(CurtainR1);
        iTween.Stop(CurtainR2);
    }

    //////////// VISIBILITY HANDLING //////////////////////

    public IEnumerator OpenCurtains()
    {
        // fade out the starting text - wait for that
        // to start the rest of the animation
        iTween.ValueTo(gameObject, iTween.Hash(new object[]{
            "ignoretimescale", true,
            "from", 1f,
            "to", 0f,
            "time", textFadeTime,
            "onupdatetarget", gameObject, 
            "onupdate", "updateTextAlpha",
            "oncompletetarget", gameObject, 
            "oncomplete", "setTextInactive",
        }));
        // After the text fade, each curtain slides from where it is to x = ±(576 + 1.5 × width)
        // and keeps its y. A right curtain 400 wide, for example, ends at 1176.
        yield return StartCoroutine(BCoroutine.WaitForRealSecondsImpl(textFadeTime));

        // slide the curtains offscreen
        iTween.ValueTo(CurtainR2, iTween.Hash(new object[]{
            "ignoretimescale", true,
            "to", new Vector2(576f + r2RectTrans.rect.width*1.5f, r2RectTrans.anchoredPosition.y),
            "from", r2RectTrans.anchoredPosition,
            "time", slideInTime,
            "easetype", slideEaseType,
            "onupdatetarget", gameObject, 
            "onupdate", "updateR2AnchoredPosition"
        }));
        iTween.ValueTo(CurtainR1, iTween.Hash(new object[]{
            "ignoretimescale", true,
            "to", new Vector2(576f + r1RectTrans.rect.width*1.5f, r1RectTrans.anchoredPosition.y),
            "from", r1RectTrans.anchoredPosition,
            "time", slideInTime,
            "easetype", slideEaseType,
            "onupdatetarget", gameObject, 
            "onupdate", "updateR1AnchoredPosition"
        }));
        iTween.ValueTo(CurtainL1, iTween.Hash(new object[]{
            "ignoretimescale", true,
            "to", new Vector2(-576f - l1RectTrans.rect.width*1.5f, l1RectTrans.anchoredPosition.y),
            "from", l1RectTrans.anchoredPosition,
            "time", slideInTime,
            "easetype", slideEaseType,
            "onupdatetarget", gameObject, 
            "onupdate", "updateL1AnchoredPosition"
        }));
        iTween.ValueTo(CurtainL2, iTween.Hash(new object[]{
            "ignoretimescale", true,
            "to", new Vector2(-576f - l2RectTrans.rect.width*1.5f, l2RectTrans.anchoredPosition.y),
            "from", l2RectTrans.anchoredPosition,
            "time", slideInTime,
            "easetype", slideEaseType,
            "onupdatetarget", gameObject, 
            "onupdate", "updateL2AnchoredPosition"
        }));
        // The right curtains tilt negatively and the left ones positively while they slide, each
        // easing to its angle over the slide time.
        doRotateOutTweens(CurtainR2, -7f);
        doRotateOutTweens(CurtainR1, -10f);
        doRotateOutTweens(CurtainL1, 10f);
        doRotateOutTweens(CurtainL2, 7f);

        yield return StartCoroutine(BCoroutine.WaitForRealSecondsImpl(slideInTime));

        // everything's offscreen, so disable the curtains
        CurtainL1.SetActive(false);
        // Once off the screen the curtains are deactivated; CloseCurtains turns them back on.
        CurtainL2.SetActive(false);
        CurtainR1.SetActive(false);
        CurtainR2.SetActive(false);

        // The blocker is released only after the curtains are gone, so input stays blocked for the
        // whole opening.
        setBlockerInactive();
        stopAllTweens();
    }

    public IEnumerator CloseCurtains()
    {
        // The blocker goes up first, so input is blocked for the whole closing.
        setBlockerActive();
        // put the background in its off-screen position
        r2RectTrans.anchoredPosition = new Vector2(576f + r2RectTrans.rect.width/2f, r2RectTrans.anchoredPosition.y);
        // Each curtain jumps to x = ±(576 + width / 2), which for a 400-wide curtain is 776. This
        // is nearer than the 1.5 × width exit point that OpenCurtains uses.
        r1RectTrans.anchoredPosition = new Vector2(576f + r1RectTrans.rect.width/2f, r1RectTrans.anchoredPosition.y);
        l1RectTrans.anchoredPosition = new Vector2(-576f - l1RectTrans.rect.width/2f, l1RectTrans.anchoredPosition.y);
        l2RectTrans.anchoredPosition = new Vector2(-576f - l2RectTrans.rect.width/2f, l2RectTrans.anchoredPosition.y);

        // reset rotation and enable the curtains
        GameObject[] curtains = new GameObject[] {
            CurtainL1, CurtainL2, CurtainR1, CurtainR2
        };
        foreach(GameObject curtain in curtains)
        {
            // Resetting to identity clears the tilt left by OpenCurtains, so the relative tilt in
            // doRotateInTweens starts from zero.
            curtain.transform.rotation = Quaternion.identity;
            curtain.SetActive(true);
        }
        // Each slide starts at the off-screen point just set and ends at the position recorded in
        // Start.
        iTween.ValueTo(CurtainR2, iTween.Hash(new object[]{
            "ignoretimescale", true,
            "from", new Vector2(576f + r2RectTrans.rect.width/2f, r2RectTrans.anchoredPosition.y),
            "to", r2StartPos,
            "time", slideInTime,
            "easetype", slideEaseType,
            "onupdatetarget", gameObject, 
            "onupdate", "updateR2AnchoredPosition"
        }));
        iTween.ValueTo(CurtainR1, iTween.Hash(new object[]{
            "ignoretimescale", true,
            "from", new Vector2(576f + r1RectTrans.rect.width/2f, r1RectTrans.anchoredPosition.y),
            "to", r1StartPos,
            "time", slideInTime,
            "easetype", slideEaseType,
            "onupdatetarget", gameObject, 
            "onupdate", "updateR1AnchoredPosition"
        }));
        iTween.ValueTo(CurtainL1, iTween.Hash(new object[]{
            "ignoretimescale", true,
            "from", new Vector2(-576f - l1RectTrans.rect.width/2f, l1RectTrans.anchoredPosition.y),
            "to", l1StartPos,
            "time", slideInTime,
            "easetype", slideEaseType,
            "onupdatetarget", gameObject, 
            "onupdate", "updateL1AnchoredPosition"
        }));
        iTween.ValueTo(CurtainL2, iTween.Hash(new object[]{
            "ignoretimescale", true,
            "from", new Vector2(-576f - l2RectTrans.rect.width/2f, l2RectTrans.anchoredPosition.y),
            "to", l2StartPos,
            "time", slideInTime,
            "easetype", slideEaseType,
            "onupdatetarget", gameObject, 
            "onupdate", "updateL2AnchoredPosition"
        }));
        
        // The wobbles are not awaited. The outer curtains settle in 0.38 + 4 × 0.2 = 1.18 s and
        // the inner ones in 0.38 + 4 × 0.25 = 1.38 s, both inside the 1.4 s wait below.
        StartCoroutine(doRotateInTweens(CurtainR2, 5f, 0.2f));
        StartCoroutine(doRotateInTweens(CurtainR1, 7f, 0.25f));
        StartCoroutine(doRotateInTweens(CurtainL1, -7f, 0.25f));
        StartCoroutine(doRotateInTweens(CurtainL2, -5f, 0.2f));

        // wait a second before finishing
        yield return StartCoroutine(BCoroutine.WaitForRealSecondsImpl(slideInTime + 1f));
        

        // show text
        setTextActive();
        iTween.ValueTo(gameObject, iTween.Hash(new object[]{
            "ignoretimescale", true,
            "from", 0f,
            "to", 1f,
            "time", textFadeTime,
            "onupdatetarget", gameObject, 
            "onupdate", "updateTextAlpha",
        }));
        // The curtain tweens are stopped only after the text fade-in; by then every wobble has run
        // its course.
        yield return StartCoroutine(BCoroutine.WaitForRealSecondsImpl(textFadeTime));
        
        // clean up any existing tweens
        stopAllTweens();
    }

    // and allow for extra wrinkles as it scoots off
    private void doRotateOutTweens(GameObject _target, float _endRotation)
    {
        // Eases to an absolute z angle over the slide time, with easeInQuad, so most of the tilt
        // comes late in the exit.
        iTween.RotateTo(_target, iTween.Hash(new object[]{
            "ignoretimescale", true,
            "z", _endRotation,
            "time", slideInTime,
            "easetype", iTween.EaseType.easeInQuad
        }));
    }

    // in order to create that *crumple* effect when we
    // have things scoot on back in!
    private IEnumerator doRotateInTweens(GameObject _target, float _startRotation, float _settleTime)
    {
        // Rotate adds to the identity rotation that CloseCurtains set. The curtain then swings to
        // 1.2, -0.5, 0.2 and -0.05 times the start angle, then to 0. For CurtainR2 that is 5 to 6,
        // -2.5, 1, -0.25 and 0 degrees.
        _target.transform.Rotate(new Vector3(0,0,_startRotation));
        // Like the later steps this tween ignores time scale, as the wait below counts real time.
        iTween.RotateTo(_target, iTween.Hash(new object[]{
            "ignoretimescale", true,
            "z", _startRotation*1.2f,
            "time", slideInTime*(0.95f),
            "easetype", iTween.EaseType.easeInOutQuad
        }));
        yield return StartCoroutine(BCoroutine.WaitForRealSecondsImpl(slideInTime*(0.95f)));
        iTween.RotateTo(_target, iTween.Hash(new object[]{
            "ignoretimescale", true,
            "z", -_startRotation*0.5f,
            "time", _settleTime,
            "easetype", iTween.EaseType.easeOutQuad
        }));
        yield return StartCoroutine(BCoroutine.WaitForRealSecondsImpl(_settleTime));
        iTween.RotateTo(_target, iTween.Hash(new object[]{
            "ignoretimescale", true,
            "z", _startRotation*0.2f,
            "time", _settleTime,
            "easetype", iTween.EaseType.easeInOutQuad
        }));
        yield return StartCoroutine(BCoroutine.WaitForRealSecondsImpl(_settleTime));
        iTween.RotateTo(_target, iTween.Hash(new object[]{
            "ignoretimescale", true,
            "z", -_startRotation*0.05f,
            "time", _settleTime,
            "easetype", iTween.EaseType.easeInOutQuad
        }));
        yield return StartCoroutine(BCoroutine.WaitForRealSecondsImpl(_settleTime));
        iTween.RotateTo(_target, iTween.Hash(new object[]{
            "ignoretimescale", true,
            "z", 0,
            "time", _settleTime,
            "easetype", iTween.EaseType.easeInOutQuad
        }));
    }
}
