/*
 * Manages a stack of full-screen UI overlays over a shared dimming background. TransitionInOverlay
 * fades the background in, moves any overlay in view aside onto stackedOverlay, and slides the new
 * one in from the left. TransitionOutCurrentOverlay removes the top overlay, restores the one
 * beneath it and fades the background out once none is left. Motion uses iTween on a child
 * RectTransform tagged "UIRig", or shifts the whole overlay when there is no such child. All
 * tweens ignore the time scale, so they still run while the game is paused.
 */
#region

using UnityEngine;
using System.Collections.Generic;
using System.Linq;

#endregion

public static class OverlayInstantiater
{
    public static readonly float TransitionInTime = 0.6f;
    public static readonly float TransitionOutTime = 0.6f;
    public static readonly float BackgroundFadeTime = 0.15f;

    private static readonly iTween.EaseType transitionInType = iTween.EaseType.easeInOutQuint;
    private static readonly iTween.EaseType transitionOutType = iTween.EaseType.easeInOutQuint;

    private static GameObject currentOverlay;
    private static GameObject backgroundPrefab;
    private static GameObject backgroundInstance;

    private static readonly Stack<GameObject> stackedOverlay = new Stack<GameObject>();
    /// <summary>
    /// Holds the _pushAway flag of each live overlay. A flag is pushed when its overlay is created
    /// and popped when it is removed, so the top flag belongs to currentOverlay.
    /// </summary>
    private static readonly Stack<bool> moveStack = new Stack<bool>();

    private static void instantiateBackground()
    {
        if ( backgroundPrefab == null )
        {
            // The prefab is loaded once and kept. An instance is made only when none exists, so
            // stacked overlays share one background.
            backgroundPrefab = Resources.Load<GameObject>( "Prefabs/UI/ReusableBackground" );
        }
        if ( backgroundInstance == null )
        {
            backgroundInstance = (GameObject)Object.Instantiate( backgroundPrefab );
            iTween.ValueTo( backgroundInstance,
              iTween.Hash(
                "from", 0f,
                "to", 1f,
                "onupdatetarget", backgroundInstance,
                "onupdate", "UpdateAlpha",
                "time", BackgroundFadeTime,
				"ignoretimescale", true ) );
        }
    }

    private static void moveExistingOutOfTheWay()
    {
        if ( currentOverlay != null )
        {
            stackedOverlay.Push( currentOverlay );
            // The covered overlay's own _pushAway flag decides whether it slides right by its
            // width; when the flag is false, it stays put beneath the new overlay.
            if ( moveStack.Peek() )
            {
                // SingleOrDefault throws if there is more than one UIRig-tagged child, so each
                // overlay may hold at most one.
                RectTransform rt = currentOverlay.GetComponentsInChildren<RectTransform>().SingleOrDefault( ( r ) => r.CompareTag( "UIRig" ) );
                if ( rt != null )
                {
                    iTween.MoveTo( rt.gameObject,
                iTween.Hash(
                  "x", currentOverlay.GetComponent<RectTransform>().rect.width,
                  "easetype", transitionInType,
                  "time", TransitionInTime,
					"ignoretimescale", true,
				"islocal", true ) );
                }
                else
                {
                    currentOverlay.transform.position += Vector3.right * currentOverlay.GetComponent<RectTransform>().rect.width;
                }
            }
        }
    }

    public static bool HasObjectInView
    {
        get { return currentOverlay != null; }
    }

    private static void bringNewOverlayOntoScreen( GameObject _prefab, bool _pushAway )
    {
        currentOverlay = (GameObject)Object.Instantiate( _prefab );
        moveStack.Push( _pushAway );
        RectTransform rt = currentOverlay.GetComponentsInChildren<RectTransform>().SingleOrDefault( ( r ) => r.CompareTag( "UIRig" ) );
        if ( rt != null )
        {
            // MoveFrom starts the rig one overlay-width to the left and eases it back to where it
            // was placed. Overlays without a rig just appear in place.
            iTween.MoveFrom( rt.gameObject,
              iTween.Hash(
                "x", -currentOverlay.GetComponent<RectTransform>().rect.width,
                "easetype", transitionInType,
                "time", TransitionInTime,
				"ignoretimescale", true,
				"islocal", true ) );
        }
    }

    private static void moveCurrentOffScreenAndDestroy()
    {
        RectTransform rt = currentOverlay.GetComponentsInChildren<RectTransform>().SingleOrDefault( ( r ) => r.CompareTag( "UIRig" ) );
        if ( rt != null )
        {
            iTween.MoveTo( rt.gameObject,
              iTween.Hash(
                "x", -currentOverlay.GetComponent<RectTransform>().rect.width,
                "easetype", stackedOverlay.Count == 0 ? transitionOutType : transitionInType,
                "time", TransitionOutTime,
				"ignoretimescale", true,
				"islocal", true,
                "oncomplete", "DestroySelf",
                "oncompletetarget", currentOverlay ) );
        }
        else
        {
            Object.Destroy( currentOverlay );
        }
        // The flag is popped and currentOverlay cleared straight away. Meanwhile the slide-out
        // tween keeps running and destroys the object when it ends.
        moveStack.Pop();
        currentOverlay = null;
    }

    private static void moveStackedBackOnScreen()
    {
        if ( stackedOverlay.Count > 0 )
        {
            currentOverlay = stackedOverlay.Pop();
            RectTransform rt = currentOverlay.GetComponentsInChildren<RectTransform>().SingleOrDefault( ( r ) => r.CompareTag( "UIRig" ) );
            if ( rt != null )
            {
                iTween.MoveTo( rt.gameObject,
                  iTween.Hash(
                    "x", 0,
                    "easetype", transitionInType,
                    "time", TransitionInTime,
					"ignoretimescale", true,
					"islocal", true));
            }
            else if ( moveStack.Peek() )
            {
                // Only rig-less overlays reach this. It undoes the shift right made when they were
                // covered, judged by the restored overlay's own flag, which is now on top of
                // moveStack.
                currentOverlay.transform.position -= Vector3.right * currentOverlay.GetComponent<RectTransform>().rect.width;
            }
        }
    }

    private static void destroyBackground()
    {
        if ( currentOverlay == null )
        {
            iTween.ValueTo( backgroundInstance,
              iTween.Hash(
                "from", 1f,
                "to", 0f,
                "onupdatetarget", backgroundInstance,
                "onupdate", "UpdateAlpha",
                "oncompletetarget", backgroundInstance,
                "oncomplete", "DestroySelf",
                "time", BackgroundFadeTime,
				"ignoretimescale", true) );
            // The field is cleared at once, so an overlay opened during the fade-out gets a fresh
            // background while the old one fades and destroys itself.
            backgroundInstance = null;
        }
    }

    public static void TransitionInOverlay( GameObject _prefab, bool _pushAway = true )
    {
        instantiateBackground();
        moveExistingOutOfTheWay();
        bringNewOverlayOntoScreen( _prefab, _pushAway );

        BAudioManager.Instance.PlayMenuWhooshSFX( true );
    }

    /// <summary>
    /// Needs an overlay in view (HasObjectInView). The immediate path pops moveStack, and Pop
    /// throws on an empty stack.
    /// </summary>
    public static void TransitionOutCurrentOverlay(bool _immediate = false)
    {
        if ( _immediate )
        {
            Object.Destroy( currentOverlay );
            moveStack.Pop();
            currentOverlay = null;
            if ( stackedOverlay.Count > 0 )
            {
                // moveStackedBackOnScreen below takes it off the stack and back on screen.
                currentOverlay = stackedOverlay.Peek();
            }
        }
        else
        {
            BAudioManager.Instance.PlayMenuWhooshSFX( false );
            moveCurrentOffScreenAndDestroy();
        }
        moveStackedBackOnScreen();
        destroyBackground();
    }

    public static void ClearStack()
    {
        // Removes overlays immediately until none is stacked, so the bottom one stays in view.
        // With A, B and C opened in that order, C and then B are destroyed, A is left, and the
        // background stays.
        while ( stackedOverlay.Count > 0 )
        {
            TransitionOutCurrentOverlay( true );
        }
    }
}
