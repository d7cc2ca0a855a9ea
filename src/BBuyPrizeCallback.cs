/*
 * Handles a buy-prize dialog. BuyPrize and DismissDialog each act only once per instance, and
 * BuyPrize closes the dialog before calling the prize component found in Awake.
 */
using UnityEngine;

public class BBuyPrizeCallback : BUICallback {

    private BWinAPrizeEvent winAPrizeComponent;
	private bool didDismiss = false;
	private bool clickedYesButton = false;

	protected override void Awake()
	{
        base.Awake();
        winAPrizeComponent = FindObjectOfType<BWinAPrizeEvent>();
	}

    public void BuyPrize()
    {
		if(clickedYesButton==false)
		{
			clickedYesButton = true;
			DismissDialog();
			winAPrizeComponent.WinAPrize();
		}
    }

    public void DismissDialog()
    {
		if(didDismiss == false)
		{
			didDismiss = true;
			OverlayInstantiater.TransitionOutCurrentOverlay(false);
		}
    }

	public void ToggleShowMessageCheckbox(bool _checked)
	{
		// Saved at once so the choice persists.
		Player.HideBuyPrizeOverlay = _checked;
		SaveLoadManager.Save();
	}
}
