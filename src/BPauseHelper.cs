/*
 * Escape resumes the game when time is frozen and opens the pause menu otherwise. Nothing happens
 * while FreezeBackButton is set.
 */
using UnityEngine;
using YieldInstructionSpace;

public class BPauseHelper : MonoBehaviour 
{
	public static bool FreezeBackButton = false;
	private void Update()
	{
		if (!FreezeBackButton && Input.GetKeyDown(KeyCode.Escape))
		{
			if (Mathf.Approximately(Time.timeScale, 0))
				BPauseCallback.UnPauseFromEscapeKey();
			else
			{
				GetComponent<BUICallback>().OpenPauseMenu(GetComponent<BWidgetLauncher>());
			}
		}
	}
}
