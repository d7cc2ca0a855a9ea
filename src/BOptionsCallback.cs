/*
 * Handles the options overlay buttons. They close the overlay, open the platform achievement and
 * leaderboard screens, open a store rating page, pass privacy and terms requests to the title
 * callback found in Start, and go to the credits scene once the music fades and the curtains
 * close.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class BOptionsCallback : BUICallback
{
    private BTitleCallback titleCallback;

    void Start()
    {
        titleCallback = FindObjectOfType<BTitleCallback>();
    }

    public void CloseWidget()
    {
        OverlayInstantiater.TransitionOutCurrentOverlay();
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

    public void OpenPlatformSpecificRateURL()
    {
        string rateURL = "https://play.google.com/store/apps/details?id=com.example.superslimeblitz";
        Application.OpenURL(rateURL);
    }

    public void GoToCredits()
    {
        BAudioManager.Instance.StopMusic(1f);
        StartCoroutine(closeCurtain());
    }

    public void OpenPrivacyPolicy()
    {
        titleCallback.OpenPrivacyPolicy();
    }

    public void OpenTermsOfUse()
    {
        titleCallback.OpenTermsOfUse();
    }

    private IEnumerator closeCurtain()
    {
        BLoadingScreen loading = FindObjectOfType<BLoadingScreen>();
        // Waits until CloseCurtains finishes, about 1.6 real seconds (0.4 + 1 + 0.2), so the
        // overlay is removed and Credits loads behind the closed curtains.
        yield return StartCoroutine(loading.CloseCurtains());
        OverlayInstantiater.TransitionOutCurrentOverlay(true);
        SceneManager.LoadScene("Credits");
    }
}
