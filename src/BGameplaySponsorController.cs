using System.Collections;
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Controller that operates the sponsor image on the game screen every so often.
/// </summary>
public class BGameplaySponsorController : MonoBehaviour {

    /// <summary>
    /// Parent grouping of the <see cref="SponsorImage"/> so that it can be disabled
    /// when not wanting to be shown.
    /// </summary>
    public GameObject SponsorContainer;
    
    /// <summary>
    /// Reference to the sponsor's image.
    /// </summary>
    public Image SponsorImage;
    
    /// <summary>
    /// Tells the controller to wait a random time between 1-10 seconds then pop up. If we're waiting rounds, decrements it.
    /// </summary>
    private IEnumerator Start() {
        // Only runs when a "gameplay" sponsor image is mapped; otherwise the container stays as
        // authored.
        if (BSponsorshipManager.ImageMapping != null && BSponsorshipManager.ImageMapping["gameplay"] != null) {
            SponsorImage.sprite = BSponsorshipManager.GetSponsorImage("gameplay");
            // Sizes the image to the sprite's texture pixels, so artwork size decides the
            // on-screen size.
            SponsorImage.GetComponent<RectTransform>().sizeDelta = new Vector2(SponsorImage.sprite.texture.width, SponsorImage.sprite.texture.height);
            // Waits for gameplay to begin so the delay and round counting start with the round.
            while (BGameStateManager.CurrentGameState != GameState.Gameplay) {
                yield return null;
            }
            if (BSponsorshipManager.RoundsTilCanSeeGameplaySponsorship <= 0) {
                yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 10f));
                // After showing, the next two rounds are skipped: the counter goes 3, 2, 1, 0
                // before the image shows again.
                BSponsorshipManager.RoundsTilCanSeeGameplaySponsorship = 3;
                SponsorContainer.SetActive(true);
                StartCoroutine(disableWhenOffBottom());
            }
            else {
                BSponsorshipManager.RoundsTilCanSeeGameplaySponsorship--;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Continually checks the sponsor's position to determine whether it moved off of the screen, deactivating it once it has.
    /// </summary>
    private IEnumerator disableWhenOffBottom() {
        while (SponsorContainer.activeSelf) {
            // The container is expected to be moved elsewhere; it is turned off once its local y
            // falls below -1500, which also ends this loop.
            if (SponsorContainer.transform.localPosition.y < -1500) {
                SponsorContainer.SetActive(false);
            }
            yield return null;
        }
    }
}
