/*
 * Shows the sponsor-badge prompt at most once per player. Start destroys the prompt unless the
 * agreement has been seen and this overlay has not, swaps in the sponsor boost image when one is
 * mapped, and words the text by whether the coin booster badge is unlocked. Play and Dismiss both
 * mark the overlay as seen and save. Play then either equips the badge and restarts gameplay, or
 * goes to the collection; each path runs after the loading curtains close.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;

public class BSponsorBadgeOverlayCallback : BUICallback {
    /// <summary>
    /// Static so the flag survives the scene change that Play starts; within this class it is set
    /// only on the equip-and-play path.
    /// </summary>
    public static bool ShouldEarnCoin { get; set; }

    public Text BodyText;
    public Text PlayButtonText;
    public Text DismissButtonText;

    public Image BoostImage;

    void Start() {
        if (!Player.HasSeenAgreement || Player.HasSeenSponsorBadgeOverlay) {
            Destroy(gameObject);
            return;
        }
        // The boost sprite is replaced only when a mapping exists and its "boost" entry is not
        // null.
        if (BSponsorshipManager.ImageMapping != null && BSponsorshipManager.ImageMapping["boost"] != null) {
            BoostImage.sprite = BSponsorshipManager.GetSponsorImage("boost");
        }

        // SingleOrDefault returns null when no CoinBoost badge is unlocked, and it throws if more
        // than one matches.
        if (Player.UnlockedBadges.SingleOrDefault(bb => bb.Type == BoostBadge.CoinBoost) != null) {
            BodyText.text = "Use now and earn 200 coins!";
            PlayButtonText.text = "Equip & Play";
            DismissButtonText.text = "No Thanks";
        } else {
            BodyText.text = "Unlock the Coin Booster for FREE!";
            PlayButtonText.text = "Gimme!";
            DismissButtonText.text = "Not Now";
        }
    }

    IEnumerator equipAndPlay() {
        Player.EquipBadgeIfUnlocked(BoostBadge.CoinBoost);
        Player.CurrentBoostBadge.ForceReady();
        BUpsightManager.Instance.CallPlayEvent();
        BLoadingScreen loading = FindObjectOfType<BLoadingScreen>();
        // The state change waits for the curtain coroutine to finish, so the scene switch happens
        // behind closed curtains.
        yield return StartCoroutine(loading.CloseCurtains());
        BGameStateManager.RestartGame();
    }

    IEnumerator goToBoostInCollection() {
        BUpsightManager.Instance.CallPlayEvent();
        BLoadingScreen loading = FindObjectOfType<BLoadingScreen>();
        yield return StartCoroutine(loading.CloseCurtains());
        BGameStateManager.GoToCollection();
    }

    public void Play() {
        Player.HasSeenSponsorBadgeOverlay = true;
        SaveLoadManager.Save();
        BAudioManager.Instance.StopMusic(1f);

        if (Player.UnlockedBadges.SingleOrDefault(bb => bb.Type == BoostBadge.CoinBoost) != null) {
            StartCoroutine(equipAndPlay());
            // StartCoroutine runs the coroutine only up to its first yield, so this flag is set
            // before RestartGame, which comes after the curtain wait.
            ShouldEarnCoin = true;
        } else {
            StartCoroutine(goToBoostInCollection());
            BCollectionsCallback.SkipToSaleBoostBadge = true;
        }
    }

    public void Dismiss() {
        Player.HasSeenSponsorBadgeOverlay = true;
        SaveLoadManager.Save();
        OverlayInstantiater.TransitionOutCurrentOverlay(false);
    }
}
