/*
 * Moves the player left or right on button clicks, but only in the Tutorial or Gameplay state.
 */
using UnityEngine;

public class BGameplayInputCallbackManager : MonoBehaviour
{	
	public void OnLeftButtonClicked()
	{
		if (BGameStateManager.PlayerAllowedToPlay)
		{
            Player.MoveLeft();
        }
	}

	public void OnRightButtonClicked()
	{
		if (BGameStateManager.PlayerAllowedToPlay)
		{
            Player.MoveRight();
        }    
    }	
}
