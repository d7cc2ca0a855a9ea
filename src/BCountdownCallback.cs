using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Plays a two-step countdown (sprites[1] then sprites[0], the "GO" frame), optionally waits on a
/// coin gift, then starts gameplay and destroys itself.
/// </summary>
public class BCountdownCallback : MonoBehaviour {
  
  private const float scaleTime = 0.3f;
  private const float fadeTime = 0.55f;
  private const float waitTime = 0.2f;

  public CanvasGroup canvasGroup; // Canvas group for fading
  public Image image;
  public Sprite[] sprites;
  public AudioClip countdownVO;

  private IEnumerator Start() {
    
    // First wait to let the character enter
    yield return new WaitForSeconds(0.5f);
    
    // Play the VO
    BAudioManager.Instance.CreateAndPlayAudio(countdownVO, false, 0.5f, AudioType.Sfx, 0d);
    
    // Start the countdown
    int remaining = 1;
    // remaining starts at 1, so sprites must hold at least two entries; index 0 is always shown
    // last.
    while (remaining >= 0) {
      
      // Update sprite
      image.sprite = sprites[remaining];
      // Sprites may differ in size, so the image is resized before each frame.
      image.SetNativeSize();
      
      // Start at zero and bounce up, unless this is the one so scale it down
      image.transform.localScale = Vector3.zero;
      canvasGroup.alpha = 1;
      image.gameObject.SetActive(true);
      // The final frame starts at three times size and shrinks in, while the others grow from
      // zero; both land at scale one.
      iTween.ValueTo(image.gameObject, iTween.Hash(new object[]{
        "from", remaining == 0 ? Vector3.one * 3 : Vector3.zero,
        "to", Vector3.one,
        "time", scaleTime,
        "easetype", iTween.EaseType.easeOutBack,
        "onupdatetarget", gameObject,
        "onupdate", "updateTextScale"
      }));
      
      // Delay before shake (to match VO) and do shake for GO
      yield return new WaitForSeconds(0.15f);
      // Only the final frame shakes, 0.15s in, to line up with the voice-over.
      if (remaining == 0) {
        iTween.ShakeRotation(image.gameObject, iTween.Hash(new object[]{
          "z", 15,
          "time", 0.5f
        }));
      }
      // Wait the full scale time plus a little bit so it's visible
      yield return new WaitForSeconds(0.15f + (remaining == 0 ? waitTime : 0f));
      
      // Start scaling it down slightly, and fade out too
      iTween.ValueTo(image.gameObject, iTween.Hash(new object[]{
        "from", Vector3.one,
        "to", new Vector3(0.9f, 0.9f, 0.9f),
        "time", fadeTime,
        "easetype", iTween.EaseType.linear,
        "onupdatetarget", gameObject,
        "onupdate", "updateTextScale"
      }));
      // The scale-down and fade run in parallel over the same fadeTime so they finish together.
      iTween.ValueTo(image.gameObject, iTween.Hash(new object[]{
        "from", 1.0f,
        "to", 0.0f,
        "time", fadeTime,
        "easetype", iTween.EaseType.linear,
        "onupdatetarget", gameObject,
        "onupdate", "updateTextAlpha"
      }));
      
      // 0.75s outlasts the 0.55s fade, so the image is fully transparent before it is hidden.
      yield return new WaitForSeconds(0.75f);
      
      image.gameObject.SetActive(false);
      
      yield return null;
      
      remaining--;
      
    }
    
    // Show gift event if we're earning a gift
    if (BSponsorBadgeOverlayCallback.ShouldEarnCoin) {
      // Cleared before spawning so the reward is granted once per set flag.
      BSponsorBadgeOverlayCallback.ShouldEarnCoin = false;
      GameObject canvasObj = GameObject.Find("GameplayInputCanvas");
      // Gameplay input is disabled while the gift is shown; Find returns null if the canvas is
      // missing or already inactive.
      canvasObj.SetActive(false);
      GameObject spawnedGift = BGiftEvent.SpawnGiftEvent(GiftSpawner.GiftItem.Coin200);
      while (spawnedGift != null) yield return null;
      canvasObj.SetActive(true);
    }
    
    // Done, start game
    BGameStateManager.BeginNormalGameplay();
    Destroy(gameObject);
  }
  
  private void updateTextScale(Vector3 _scale) {
    image.transform.localScale = _scale;
  }
  
  private void updateTextAlpha(float _alpha) {
    canvasGroup.alpha = _alpha;
  }
  
}
