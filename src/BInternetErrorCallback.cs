/*
 * Closes the current overlay when the error dialog is dismissed.
 */
using UnityEngine;

public class BInternetErrorCallback : BUICallback
{
    public void DismissDialog()
    {
        OverlayInstantiater.TransitionOutCurrentOverlay();
    }
}
