using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Plays the first-run tutorial as one timed coroutine of sliding UI panels and a popping speech
/// bubble, then destroys its GameObject; it shows nothing unless ChunkGenerator.GenerateTutorial is
/// set. Start waits for loading, shows a welcome with a side reference, a hands-on-device picture,
/// then a bottom reference while raising CanStartBlinkingHalves. It then reads the static elevator
/// flags to show an optional reminder, and a final message once the player steps off the first
/// elevator. Every animation is an iTween.ValueTo whose per-frame value comes back to one of the
/// update callbacks at the end.
/// </summary>
public class BTutorialController : MonoBehaviour
{
    /// <summary>
    /// Static, so they can be read or set without a reference; Awake clears all three so each load
    /// starts fresh. Only CanStartBlinkingHalves is set in this class; the two elevator flags are
    /// only read here.
    /// </summary>
    public static bool CanStartBlinkingHalves;
    public static bool HasSteppedOnFirstElevator;
    public static bool HasSteppedOffFirstElevator;

    public GameObject Host;
    public GameObject SpeechBubble;
    public GameObject RefSide;
    public GameObject RefBottomParent;
    public GameObject RefBottom1;
    public GameObject RefBottom2;
    public GameObject HandsOnDevice;
    public Text BubbleText;

    /// <summary>
    /// Cached in Awake; the tween callbacks write positions and scale through these.
    /// </summary>
    private RectTransform hostTrans;
    private RectTransform bubbleTrans;
    private RectTransform refSideTrans;
    private RectTransform refBottomTrans;
    private RectTransform handsOnDeviceTrans;

    /// <summary>
    /// Shown in order in the speech bubble; tutorialText4 appears only if the player has not
    /// reached the first elevator in time.
    /// </summary>
    private string tutorialText1 = "Welcome to Super Slime Blitz!";
    private string tutorialText2 = "Hold your device like this.";
    private string tutorialText3 = "Tap the sides of the screen to move and to break blocks.";
    private string tutorialText4 = "Keep climbing!";
    private string tutorialText5 = "You're ready for the big leagues. Good luck!";

    void Awake()
    {
        hostTrans = Host.GetComponent<RectTransform>();
        bubbleTrans = SpeechBubble.GetComponent<RectTransform>();
        refSideTrans = RefSide.GetComponent<RectTransform>();
        refBottomTrans = RefBottomParent.GetComponent<RectTransform>();
        handsOnDeviceTrans = HandsOnDevice.GetComponent<RectTransform>();

        CanStartBlinkingHalves = false;
        HasSteppedOnFirstElevator = false;
        HasSteppedOffFirstElevator = false;
    }

    IEnumerator Start()
    {
        // Wait for awakes to pass
        yield return null;

        // Destroy takes effect at the end of the frame, so execution runs on to the next yield
        // before the object and this coroutine go away.
        if(!ChunkGenerator.GenerateTutorial)
            Destroy(gameObject);

        BubbleText.text = tutorialText1;

        // Polled every frame; nothing advances while BGameplayLoading.isLoading stays true.
        while(BGameplayLoading.isLoading) 
            yield return null;

        yield return new WaitForSeconds(1.3f);

        // hostOutPos is the designed on-screen spot, captured once and reused for every later
        // entrance. The Host is first pushed one width left, so a 200-wide Host starts at x =
        // -200, then slides back.
        var hostOutPos = hostTrans.anchoredPosition;
        hostTrans.anchoredPosition = new Vector2(-hostTrans.rect.width, hostTrans.anchoredPosition.y);
        Host.SetActive(true);
        // The tween runs on Host, but onupdatetarget sends each value to this object's
        // updateHostPos; callbacks are named by string in these hashes, so renaming a method means
        // changing the strings too.
        iTween.ValueTo(Host, iTween.Hash("from", hostTrans.anchoredPosition,
                                         "to", hostOutPos,
                                         "time", 0.3f,
                                         "easetype", iTween.EaseType.easeOutBack,
                                         "onupdatetarget", gameObject,
                                         "onupdate", "updateHostPos"));

        var refSideOutPos = refSideTrans.anchoredPosition;
        // Mirror of the Host: starts one width to the right and, through the tween's delay, slides
        // in 0.2s later.
        refSideTrans.anchoredPosition = new Vector2(refSideTrans.rect.width, refSideTrans.anchoredPosition.y);
        RefSide.SetActive(true);
        iTween.ValueTo(RefSide, iTween.Hash("from", refSideTrans.anchoredPosition,
                                            "to", refSideOutPos,
                                            "time", 0.3f,
                                            "delay", 0.2f,
                                            "easetype", iTween.EaseType.easeOutBack,
                                            "onupdatetarget", gameObject,
                                            "onupdate", "updateRefSidePos"));

        // Matches RefSide's delay, so the bubble pops as the side panel starts moving.
        yield return new WaitForSeconds(0.2f);

        // Scale is zeroed before activation so the bubble never shows a full-size frame before its
        // pop.
        bubbleTrans.localScale = Vector3.zero;
        SpeechBubble.SetActive(true);
        iTween.ValueTo(SpeechBubble, iTween.Hash("from", Vector3.zero,
                                                 "to", Vector3.one,
                                                 "time", 0.25f,
                                                 "easetype", iTween.EaseType.easeOutBack,
                                                 "onupdatetarget", gameObject,
                                                 "onupdate", "updateBubbleScale"));

        yield return new WaitForSeconds(3.0f);

        // The exit target keeps the current anchored y, which equals refSideOutPos after the entry
        // finished, so only x changes.
        iTween.ValueTo(RefSide, iTween.Hash("to", new Vector2(refSideTrans.rect.width, refSideTrans.anchoredPosition.y),
                                            "from", refSideOutPos,
                                            "time", 0.3f,
                                            "easetype", iTween.EaseType.easeInBack,
                                            "onupdatetarget", gameObject,
                                            "onupdate", "updateRefSidePos"));

        // The wait matches the 0.3s tween so the panel is off-screen before it is deactivated.
        yield return new WaitForSeconds(0.3f);
        RefSide.SetActive(false);

        
        var handsOnDevicePos = handsOnDeviceTrans.anchoredPosition;
        // Starts half its height below the anchor line and rises to its designed position.
        handsOnDeviceTrans.anchoredPosition = new Vector2(handsOnDeviceTrans.anchoredPosition.x, -(handsOnDeviceTrans.rect.height / 2));
        HandsOnDevice.SetActive(true);
        iTween.ValueTo(HandsOnDevice, iTween.Hash("from", handsOnDeviceTrans.anchoredPosition,
                                                  "to", handsOnDevicePos,
                                                  "time", 0.3f,
                                                  "easetype", iTween.EaseType.easeOutBack,
                                                  "onupdatetarget", gameObject,
                                                  "onupdate", "updateHandsOnDevicePos"));
        yield return new WaitForSeconds(0.3f);

        // Hides the bubble before swapping text, so the new line pops in instead of replacing the
        // old one in place.
        bubbleTrans.localScale = Vector3.zero;
        BubbleText.text = tutorialText2;

        yield return new WaitForSeconds(0.1f);

        iTween.ValueTo(SpeechBubble, iTween.Hash("from", Vector3.zero,
                                                 "to", Vector3.one,
                                                 "time", 0.25f,
                                                 "easetype", iTween.EaseType.easeOutBack,
                                                 "onupdatetarget", gameObject,
                                                 "onupdate", "updateBubbleScale"));

        yield return new WaitForSeconds(3.0f);

        // Leaves with easeInQuad, unlike the easeInBack of the other exits, so it drops without a
        // wind-up.
        iTween.ValueTo(HandsOnDevice, iTween.Hash("to", new Vector2(handsOnDeviceTrans.anchoredPosition.x, -(handsOnDeviceTrans.rect.height / 2)),
                                                  "from", handsOnDevicePos,
                                                  "time", 0.3f,
                                                  "easetype", iTween.EaseType.easeInQuad,
                                                  "onupdatetarget", gameObject,
                                                  "onupdate", "updateHandsOnDevicePos"));
        yield return new WaitForSeconds(0.3f);
        HandsOnDevice.SetActive(false);

        // RefBottomParent rises the same way; its images RefBottom1 and RefBottom2 are swapped
        // further on.
        var refBottomOutPos = refBottomTrans.anchoredPosition;
        refBottomTrans.anchoredPosition = new Vector2(refBottomTrans.anchoredPosition.x, -(refBottomTrans.rect.height / 2));
        RefBottomParent.SetActive(true);
        iTween.ValueTo(RefBottomParent, iTween.Hash("from", refBottomTrans.anchoredPosition,
                                                    "to", refBottomOutPos,
                                                    "time", 0.3f,
                                                    "easetype", iTween.EaseType.easeOutBack,
                                                    "onupdatetarget", gameObject,
                                                    "onupdate", "updateRefBottomPos"));
        // Show text and bottom guys

        yield return new WaitForSeconds(0.3f);

        // Raised once the bottom panel has arrived, alongside the third line; nothing in this
        // class clears it after Awake.
        CanStartBlinkingHalves = true;

        bubbleTrans.localScale = Vector3.zero;
        BubbleText.text = tutorialText3;

        yield return new WaitForSeconds(0.1f);

        iTween.ValueTo(SpeechBubble, iTween.Hash("from", Vector3.zero,
                                                 "to", Vector3.one,
                                                 "time", 0.25f,
                                                 "easetype", iTween.EaseType.easeOutBack,
                                                 "onupdatetarget", gameObject,
                                                 "onupdate", "updateBubbleScale"));

        yield return new WaitForSeconds(1.5f);
        // After 1.5s the first bottom image is replaced by the second.
        RefBottom1.SetActive(false);
        RefBottom2.SetActive(true);

        yield return new WaitForSeconds(3.0f);
        
        // Host, bottom panel and bubble exit together; the shared 0.3s wait covers the longest of
        // these tweens.
        iTween.ValueTo(RefBottomParent, iTween.Hash("from", refBottomTrans.anchoredPosition,
                                                    "to", new Vector2(refBottomTrans.anchoredPosition.x, -(refBottomTrans.rect.height / 2)),
                                                    "time", 0.3f,
                                                    "easetype", iTween.EaseType.easeInBack,
                                                    "onupdatetarget", gameObject,
                                                    "onupdate", "updateRefBottomPos"));

        iTween.ValueTo(Host, iTween.Hash("from", hostTrans.anchoredPosition,
                                         "to", new Vector2(-hostTrans.rect.width, hostTrans.anchoredPosition.y),
                                         "time", 0.3f,
                                         "easetype", iTween.EaseType.easeInBack,
                                         "onupdatetarget", gameObject,
                                         "onupdate", "updateHostPos"));

        iTween.ValueTo(SpeechBubble, iTween.Hash("from", Vector3.one,
                                                 "to", Vector3.zero,
                                                 "time", 0.25f,
                                                 "easetype", iTween.EaseType.easeInBack,
                                                 "onupdatetarget", gameObject,
                                                 "onupdate", "updateBubbleScale"));

        yield return new WaitForSeconds(0.3f);

        RefBottomParent.SetActive(false);
        Host.SetActive(false);
        SpeechBubble.SetActive(false);

        // Intro text block done
        // Outro. If the player hasn't stepped on the first elevator yet, remind them, then wait for them to step off it

        yield return new WaitForSeconds(2.5f);

        // Checked once, after the 2.5s pause; if the flag is already set the reminder is skipped
        // entirely.
        if(!HasSteppedOnFirstElevator) // Hasn't touched the elevator
        {
            // Intro
            hostTrans.anchoredPosition = new Vector2(-hostTrans.rect.width, hostTrans.anchoredPosition.y);
            Host.SetActive(true);
            // Same entrance as before, ending at the hostOutPos captured at the start.
            iTween.ValueTo(Host, iTween.Hash("from", hostTrans.anchoredPosition,
                                             "to", hostOutPos,
                                             "time", 0.3f,
                                             "easetype", iTween.EaseType.easeOutBack,
                                             "onupdatetarget", gameObject,
                                             "onupdate", "updateHostPos"));
            
            yield return new WaitForSeconds(0.2f);

            bubbleTrans.localScale = Vector3.zero;
            BubbleText.text = tutorialText4;
            SpeechBubble.SetActive(true);
            iTween.ValueTo(SpeechBubble, iTween.Hash("from", Vector3.zero,
                                                     "to", Vector3.one,
                                                     "time", 0.25f,
                                                     "easetype", iTween.EaseType.easeOutBack,
                                                     "onupdatetarget", gameObject,
                                                     "onupdate", "updateBubbleScale"));

            // The reminder stays up for 1.5s, shorter than the 3s of the other lines.
            yield return new WaitForSeconds(1.5f);

            iTween.ValueTo(Host, iTween.Hash("from", hostTrans.anchoredPosition,
                                             "to", new Vector2(-hostTrans.rect.width, hostTrans.anchoredPosition.y),
                                             "time", 0.3f,
                                             "easetype", iTween.EaseType.easeInBack,
                                             "onupdatetarget", gameObject,
                                             "onupdate", "updateHostPos"));
            
            iTween.ValueTo(SpeechBubble, iTween.Hash("from", Vector3.one,
                                                     "to", Vector3.zero,
                                                     "time", 0.25f,
                                                     "easetype", iTween.EaseType.easeInBack,
                                                     "onupdatetarget", gameObject,
                                                     "onupdate", "updateBubbleScale"));
            yield return new WaitForSeconds(0.3f);
            
            Host.SetActive(false);
            SpeechBubble.SetActive(false);
        }

        while(!HasSteppedOffFirstElevator) yield return null;

        // Intro
        hostTrans.anchoredPosition = new Vector2(-hostTrans.rect.width, hostTrans.anchoredPosition.y);
        // Reached only once HasSteppedOffFirstElevator becomes true; the wait above has no
        // timeout, so the final message waits for it indefinitely.
        Host.SetActive(true);
        iTween.ValueTo(Host, iTween.Hash("from", hostTrans.anchoredPosition,
                                         "to", hostOutPos,
                                         "time", 0.3f,
                                         "easetype", iTween.EaseType.easeOutBack,
                                         "onupdatetarget", gameObject,
                                         "onupdate", "updateHostPos"));

        yield return new WaitForSeconds(0.2f);

        bubbleTrans.localScale = Vector3.zero;
        // Final line, held for 3s before everything exits.
        BubbleText.text = tutorialText5;
        SpeechBubble.SetActive(true);
        iTween.ValueTo(SpeechBubble, iTween.Hash("from", Vector3.zero,
                                                 "to", Vector3.one,
                                                 "time", 0.25f,
                                                 "easetype", iTween.EaseType.easeOutBack,
                                                 "onupdatetarget", gameObject,
                                                 "onupdate", "updateBubbleScale"));

        yield return new WaitForSeconds(3.0f);

        iTween.ValueTo(Host, iTween.Hash("from", hostTrans.anchoredPosition,
                                         "to", new Vector2(-hostTrans.rect.width, hostTrans.anchoredPosition.y),
                                         "time", 0.3f,
                                         "easetype", iTween.EaseType.easeInBack,
                                         "onupdatetarget", gameObject,
                                         "onupdate", "updateHostPos"));
        
        iTween.ValueTo(SpeechBubble, iTween.Hash("from", Vector3.one,
                                                 "to", Vector3.zero,
                                                 "time", 0.25f,
                                                 "easetype", iTween.EaseType.easeInBack,
                                                 "onupdatetarget", gameObject,
                                                 "onupdate", "updateBubbleScale"));

        // 0.4s here leaves a margin over the 0.3s exit tweens before deactivation.
        yield return new WaitForSeconds(0.4f);

        Host.SetActive(false);
        SpeechBubble.SetActive(false);

        // Removes this controller's GameObject once the sequence ends.
        Destroy(gameObject);
    }

    /// <summary>
    /// Tween callbacks: each writes the value iTween passes straight to the cached RectTransform,
    /// so the parameter type must match the tweened value, Vector2 for positions and Vector3 for
    /// scale.
    /// </summary>
    private void updateHostPos(Vector2 _pos)
    {
        hostTrans.anchoredPosition = _pos;
    }

    private void updateBubbleScale(Vector3 _scale)
    {
        bubbleTrans.localScale = _scale;
    }

    private void updateRefSidePos(Vector2 _pos)
    {
        refSideTrans.anchoredPosition = _pos;
    }

    private void updateRefBottomPos(Vector2 _pos)
    {
        refBottomTrans.anchoredPosition = _pos;
    }

    private void updateHandsOnDevicePos(Vector2 _pos)
    {
        handsOnDeviceTrans.anchoredPosition = _pos;
    }
}
