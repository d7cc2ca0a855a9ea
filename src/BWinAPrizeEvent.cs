using UnityEngine;
using System.Collections;

/// <summary>
/// The prize machine overlay opened from the results screen. A prize costs 200 coins and is a
/// gift event with an item from GiftSpawner.GetItemForWinAPrizeGift; the machine closes behind
/// the curtains once the gift is dismissed.
/// </summary>
public class BWinAPrizeEvent : MonoBehaviour
{
	private const uint prizeCost = 200;

	public GameObject BuyPrizeOverlayPrefab;

	private bool busy;

	/// <summary>
	/// The machine's button: asks through the buy dialog unless the player turned it off.
	/// </summary>
	public void PlayPrizeMachine()
	{
		if (Player.HideBuyPrizeOverlay)
		{
			WinAPrize();
		}
		else
		{
			OverlayInstantiater.TransitionInOverlay(BuyPrizeOverlayPrefab);
		}
	}

	public void WinAPrize()
	{
		if (busy || Player.CoinCount < prizeCost)
		{
			return;
		}
		busy = true;
		Player.CoinCount -= prizeCost;
		SaveLoadManager.Save();
		BGameCenterManager.ReportProgress(GameCenterConstants.AchFirstPrizeMachine, 100);
		StartCoroutine(givePrize());
	}

	/// <summary>
	/// The machine's back button.
	/// </summary>
	public void Leave()
	{
		if (!busy)
		{
			busy = true;
			StartCoroutine(closeMachine());
		}
	}

	private IEnumerator givePrize()
	{
		GameObject gift = BGiftEvent.SpawnGiftEvent(GiftSpawner.GetItemForWinAPrizeGift());
		while (gift != null)
		{
			yield return null;
		}
		yield return StartCoroutine(closeMachine());
	}

	private IEnumerator closeMachine()
	{
		BLoadingScreen loading = GameObject.FindObjectOfType<BLoadingScreen>();
		yield return StartCoroutine(loading.CloseCurtains());
		loading.StartCoroutine(loading.OpenCurtains());
		Destroy(gameObject);
	}
}
