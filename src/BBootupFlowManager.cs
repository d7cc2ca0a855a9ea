/*
 * Steps through the boot splashes as a chain of BSceneManager fades. Each step passes two
 * coroutines: a switch coroutine that swaps the visible splash and records bfState, and a wait
 * coroutine that shows the skip button for splashHangTime and then starts the next fade. bfState
 * tells SkipToNext which fade to jump to. The last step either goes straight to the story or
 * requests a loading ad. In the ad case a timer leaves the boot flow if the ad never starts or
 * never ends.
 */
using UnityEngine;
using System.Collections;

public class BBootupFlowManager : MonoBehaviour
{	
	public GameObject CFSplash;
	public GameObject TMSSplash;
	public GameObject AdDisclaimer;
	public GameObject SponsorSplash;

	public GameObject SkipButton;

	private BootupFlowState bfState;
	private enum BootupFlowState
	{
		CNVideo,
		CFSplash,
		TMSSplash,
		AdDisclaimer,
		UpfrontSponsorship
	}
	private const float splashHangTime = 2f;
    private bool loadingAdHasStarted;
    private bool loadingAdHasEnded;

	/// <summary>
	/// Starts the chain at the CF splash.
	/// </summary>
	public void OnCnVidEnded()
	{
		BSceneManager.Instance.StartFade(new BSceneManager.CoroutineType(switchToCFSplash), 
										 new BSceneManager.CoroutineType(waitForCFSplash));
	}

    public void OnLoadingAdStarted()
    {
        loadingAdHasStarted = true;
    }

	/// <summary>
	/// Stops this object's and BSceneManager's coroutines, including the backup timer, so nothing
	/// else advances the flow after it hands off to the story.
	/// </summary>
	public void OnLoadingAdWatched()
	{
        loadingAdHasEnded = true;
        StopAllCoroutines();
        BSceneManager.Instance.StopAllCoroutines();
		BGameStateManager.GoToStory();
	}

	/// <summary>
	/// Each case stops both coroutine sets before starting its own fade. Otherwise a pending wait
	/// coroutine could still fire and start a second fade.
	/// </summary>
	public void SkipToNext()
	{
		SkipButton.SetActive(false);
		switch (bfState)
		{
			case BootupFlowState.CNVideo:
				StopAllCoroutines();
				BSceneManager.Instance.StopAllCoroutines();
				BSceneManager.Instance.StartFade(new BSceneManager.CoroutineType(switchToCFSplash), 
					new BSceneManager.CoroutineType(waitForCFSplash));
				break;
			case BootupFlowState.CFSplash:
				StopAllCoroutines();
				BSceneManager.Instance.StopAllCoroutines();
				BSceneManager.Instance.StartFade(new BSceneManager.CoroutineType(switchToTMSSplash), 
					new BSceneManager.CoroutineType(waitForTMSSplash));
				break;
			case BootupFlowState.TMSSplash:
				StopAllCoroutines();
				BSceneManager.Instance.StopAllCoroutines();
				BSceneManager.Instance.StartFade(new BSceneManager.CoroutineType(switchToAdSplash), 
					new BSceneManager.CoroutineType(waitForAdSplash));
				break;
			case BootupFlowState.AdDisclaimer:
				StopAllCoroutines();
				BSceneManager.Instance.StopAllCoroutines();
				// Players without HasSeenAgreement skip the sponsorship step and go straight to
				// the story.
				if (!Player.HasSeenAgreement)
				{
					BGameStateManager.GoToStory();
				}
				else
				{
					BSceneManager.Instance.StartFadeOutOnly(new BSceneManager.CoroutineType(switchToSponsorSplash));
				}
				break;
			case BootupFlowState.UpfrontSponsorship:
				StopAllCoroutines();
				BSceneManager.Instance.StopAllCoroutines();
				BGameStateManager.GoToStory();
				break;
			default:
				break;
		}
	}

	IEnumerator switchToCFSplash()
	{
		CFSplash.SetActive(true);
		bfState = BootupFlowState.CFSplash;
		yield return null;
	}

	IEnumerator waitForCFSplash()
	{
		SkipButton.SetActive(true);
		yield return new WaitForSeconds(splashHangTime);
		SkipButton.SetActive(false);

		BSceneManager.Instance.StartFade(new BSceneManager.CoroutineType(switchToTMSSplash), 
			new BSceneManager.CoroutineType(waitForTMSSplash));
	}

	IEnumerator switchToTMSSplash()
	{
		CFSplash.SetActive(false);
		TMSSplash.SetActive(true);
		bfState = BootupFlowState.TMSSplash;
		yield return null;
	}

	IEnumerator waitForTMSSplash()
	{
		SkipButton.SetActive(true);
		yield return new WaitForSeconds(splashHangTime);
		SkipButton.SetActive(false);

		BSceneManager.Instance.StartFade(new BSceneManager.CoroutineType(switchToAdSplash), 
			new BSceneManager.CoroutineType(waitForAdSplash));
	}

	IEnumerator switchToAdSplash()
	{
		TMSSplash.SetActive(false);
		AdDisclaimer.SetActive(true);
		bfState = BootupFlowState.AdDisclaimer;
		yield return null;
	}
	 
	IEnumerator waitForAdSplash()
	{
		SkipButton.SetActive(true);
		yield return new WaitForSeconds(splashHangTime);
		SkipButton.SetActive(false);

		if (!Player.HasSeenAgreement)
		{
			BGameStateManager.GoToStory();
		}
		else
		{
			BSceneManager.Instance.StartFadeOutOnly(new BSceneManager.CoroutineType(switchToSponsorSplash));
		}
	}

	/// <summary>
	/// Sets the Loading state, requests the loading ad and starts the backup timer. It uses a
	/// fade-out only, with no wait coroutine, so the ad callbacks or the timer decide when the flow
	/// moves on.
	/// </summary>
	IEnumerator switchToSponsorSplash()
	{
		AdDisclaimer.SetActive(false);
		bfState = BootupFlowState.UpfrontSponsorship;
        StartCoroutine(waitForBackupProgressToTitle());
        BGameStateManager.CurrentGameState = GameState.Loading;
        FreeWheelController.instance.RequestLoadingAd();
        yield return null;
	}

	IEnumerator waitForSponsorSplash()
	{
		SkipButton.SetActive(true);
		yield return new WaitForSeconds(splashHangTime);
		SkipButton.SetActive(false);

		BGameStateManager.GoToStory();
	}

    /// <summary>
    /// If the ad has not started by 5 s, the flow moves on then. If it started but has not ended by
    /// 10 s in total, the flow moves on at that point.
    /// </summary>
    IEnumerator waitForBackupProgressToTitle()
    {
        yield return new WaitForSeconds(5f);
        if (!loadingAdHasStarted)
        {
            OnLoadingAdWatched();
        }
        else
        {
            // Check again in 5s
            yield return new WaitForSeconds(5f);
            if (!loadingAdHasEnded)
            {
                OnLoadingAdWatched();
            }
        }
    }

    IEnumerator waitForFakeAdTime()
    {
        yield return new WaitForSeconds(1f);
        FreeWheelController.instance.OnFreeWheelMessage("SHOW_ENDED");
    }
}
