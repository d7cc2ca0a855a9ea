/*
 * Accepting the first-time agreement overlay marks it seen, saves and closes the overlay. The
 * policy and terms buttons pass through to the scene's BTitleCallback, found at Start.
 */
using UnityEngine;

public class BFirstTimePPToUCallback : BUICallback {

  private BTitleCallback titleCallback;

  private void Start() {
    titleCallback = FindObjectOfType<BTitleCallback>();
  }

  public void Accept() {
    Player.HasSeenAgreement = true;
    SaveLoadManager.Save();
    OverlayInstantiater.TransitionOutCurrentOverlay(false);
  }

  public void OpenPrivacyPolicy() {
    titleCallback.OpenPrivacyPolicy();
  }

  public void OpenTermsOfUse() {
    titleCallback.OpenTermsOfUse();
  }

}
