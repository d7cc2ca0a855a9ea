/*
 * Shows the player's current boost badge in a panel that slides sideways between a hidden and a
 * shown position. Start records both positions and fills the panel through UpdateContent. Outside
 * the collection screen, Start also runs a coroutine that slides the panel out, may animate one
 * use being spent, and slides it back. ToggleSlide and SlideInOut start an iTween value tween, and
 * its per-frame callback MoveGuiElement moves the panel. The isOut flag they set decides whether
 * Update refreshes the timer.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class BBoostInfoCallback : MonoBehaviour {
    public GameObject Container;
    public GameObject BadgeImage;
    public GameObject ReadyParent;
    public GameObject NotReadyParent;
    public Text UsesText;
    public Text TimerText;
    public AudioClip DecrementUse;

    private RectTransform containerRect;
    /// <summary>
    /// outPos is the position set in the scene; inPos is that position moved left by the container
    /// width, e.g. anchored (0,0) with width 200 gives inPos (-200,0), so the panel starts hidden.
    /// </summary>
    private Vector2 outPos, inPos;
    /// <summary>
    /// True while the panel is shown or sliding out; Update does nothing while it is false.
    /// </summary>
    private bool isOut = false;
	// Use this for initialization
	void Start () 
    {
        containerRect = Container.GetComponent<RectTransform>();
        outPos = containerRect.anchoredPosition;
        containerRect.anchoredPosition -= (new Vector2(containerRect.sizeDelta.x, 0f));
        inPos = containerRect.anchoredPosition;
        if(Player.CurrentBoostBadge != null)
        {
            UpdateContent();
            if (BGameStateManager.CurrentGameState != GameState.Collection)
            {
                StartCoroutine(slideOutSlideIn());
            }
        }           
        
	}

    void Update() {
        if (!isOut)
            return;
        // Once the badge is fully charged only the ready view is kept; otherwise the countdown
        // text is rewritten every frame.
        if (!setReadyTextForBadge())
           updateTextForBoostBadge();
        
    }
    private void updateTextForBoostBadge() {
        if (Player.CurrentBoostBadge == null)
            return;
        TimeSpan time = Player.CurrentBoostBadge.TimeLeftTilCharged;
        if (!ReadyParent.activeSelf)
        {
            int hours = time.Hours;
            int minutes = time.Minutes;
            int seconds = time.Seconds;
            // Above zero hours the text shows hours and minutes, otherwise minutes and seconds:
            // 1:05:30 left gives "1h 5m", 0:04:07 gives "4m 7s".
            if (hours > 0)
            {
                TimerText.text = string.Format("{0}h {1}m", hours, minutes);
            }
            else
            {
                TimerText.text = string.Format("{0}m {1}s", minutes, seconds);
            }
        }
        
    }
    /// <summary>
    /// Returns true for a fully charged badge and switches to the ready view the first time; only
    /// UpdateContent switches back to the not-ready view.
    /// </summary>
    private bool setReadyTextForBadge() {
        if (Player.CurrentBoostBadge != null && Player.CurrentBoostBadge.IsFullyCharged)
        {
            if (!ReadyParent.activeSelf)
            {
                ReadyParent.SetActive(true);
                NotReadyParent.SetActive(false);
            }
            return true;
        }
        return false;
    }
    public void UpdateContent(){
        if (Player.CurrentBoostBadge != null)
        {
            BoostBadge type = Player.CurrentBoostBadge.Type;
            // The prefab path is built from the badge type's name, so each type needs a prefab of
            // that name in this Resources folder.
            GameObject savedBadge = Resources.Load<GameObject>("Prefabs/UI/Boosts/" + type);
            GameObject newBoosBadge = (GameObject)GameObject.Instantiate(savedBadge);
            RectTransform rect = newBoosBadge.GetComponent<RectTransform>();
            rect.SetParent(Container.transform);
            rect.localScale = Vector3.one;
            // The new badge copies the old image's size, anchors and position, then the old one is
            // destroyed and the field repointed, so a later call replaces this instance in turn.
            RectTransform formerRect = BadgeImage.GetComponent<RectTransform>();
            rect.sizeDelta = formerRect.sizeDelta;
            rect.anchorMax = formerRect.anchorMax;
            rect.anchorMin = formerRect.anchorMin;
            rect.anchoredPosition = formerRect.anchoredPosition;
            Destroy(BadgeImage);
            BadgeImage = newBoosBadge;
			
			// make sure the sponsor image is used if it exists and it is coin boost
			Image im = newBoosBadge.GetComponent<Image>();
			if(type == BoostBadge.CoinBoost)
			{
				if(BSponsorshipManager.ImageMapping != null && BSponsorshipManager.ImageMapping["boost"] != null)
					im.sprite = BSponsorshipManager.GetSponsorImage("boost");
			}
            im.CrossFadeAlpha(255,0.01f, true);
            // A charged badge shows its remaining uses; otherwise the not-ready view shows a
            // countdown in the same format as updateTextForBoostBadge.
            if (!setReadyTextForBadge())
            {
                ReadyParent.SetActive(false);
                NotReadyParent.SetActive(true);
                TimeSpan time = Player.CurrentBoostBadge.TimeLeftTilCharged;
                int hours = time.Hours;
                int minutes = time.Minutes;
                int seconds = time.Seconds;
                if (hours > 0)
                {
                    TimerText.text = string.Format("{0}h {1}m", hours, minutes);
                }
                else
                {
                    TimerText.text = string.Format("{0}m {1}s", minutes, seconds);
                }
                
            }
            else
            {
                UsesText.text = Player.CurrentBoostBadge.RemainingUses.ToString();
            }
        }
    }

    public void ToggleSlide(){
        // The tween starts from the current position, so toggling mid-slide reverses from where
        // the panel is. iTween calls MoveGuiElement by name. isOut flips at once, not when the
        // tween ends.
        iTween.ValueTo(this.Container, iTween.Hash("from", this.containerRect.anchoredPosition, "to", isOut ? inPos : outPos, "time", .25f, "easetype", this.isOut ? iTween.EaseType.easeInBack : iTween.EaseType.easeOutBack, "onupdatetarget", this.gameObject, "onupdate", "MoveGuiElement"));
        isOut = !isOut;
    }

    public void SlideInOut(bool _in)
    {
        if (Player.CurrentBoostBadge != null)
        {
            UsesText.text = Player.CurrentBoostBadge.RemainingUses.ToString();
        }

        iTween.ValueTo(this.Container, iTween.Hash("from", this.containerRect.anchoredPosition, "to", _in ? inPos : outPos, "time", .25f, "easetype", _in ? iTween.EaseType.easeInBack : iTween.EaseType.easeOutBack, "onupdatetarget", this.gameObject, "onupdate", "MoveGuiElement"));
        isOut = !_in;

    }
    public void MoveGuiElement(Vector2 position)
    {
        this.containerRect.anchoredPosition = position;
    }
    /// <summary>
    /// Waits out the loading, transition and countdown states and adds two seconds on the title
    /// screen. It then shows the panel for three seconds before sliding it back.
    /// </summary>
    private IEnumerator slideOutSlideIn() {
        while (BGameStateManager.CurrentGameState == GameState.Loading || BGameStateManager.CurrentGameState == GameState.Transition || BGameStateManager.CurrentGameState == GameState.Countdown)
        {
            yield return null;
        }
        if (BGameStateManager.CurrentGameState == GameState.Title)
        {
            yield return new WaitForSeconds(2f);
        }
        UsesText.text = Player.CurrentBoostBadge.RemainingUses.ToString();
        ToggleSlide();
        float timeTilOut = 3f;
        // In gameplay with a charged badge, the shown count drops by one a second after sliding
        // out, with a scale pulse and a sound, and the panel then stays for 1.5 seconds.
        if (BGameStateManager.CurrentGameState == GameState.Gameplay && Player.CurrentBoostBadge.IsFullyCharged)
        {
            yield return new WaitForSeconds(1f);
            UsesText.text = (Player.CurrentBoostBadge.RemainingUses - 1).ToString();
            iTween.ScaleFrom(this.UsesText.gameObject.transform.parent.gameObject, iTween.Hash("scale", Vector3.one*1.5f, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo));
            BAudioManager.Instance.CreateAndPlayAudio(DecrementUse, false, 1.0f, AudioType.Sfx, 0);
            timeTilOut = 1.5f;
        }
        yield return new WaitForSeconds(timeTilOut);
        ToggleSlide();
    }
}
