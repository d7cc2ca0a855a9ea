/*
 * Starts the credits music, waits 1.5 seconds, then switches on scrolling in the BCreditTextScroll
 * on this object and removes only this component.
 */
using UnityEngine;
using System.Collections;

public class BCreditsScene : MonoBehaviour {
  
  private IEnumerator Start() {
    
    StartCoroutine(BAudioManager.Instance.PlayMusic(BAudioManager.Instance.ResultsSong, null, 0f, 0.5f));
    
    BCreditTextScroll scroll = GetComponent<BCreditTextScroll>();
    yield return StartCoroutine(BCoroutine.WaitForRealSecondsImpl(1.5f));
    scroll.AllowScrolling = true;
    
    Destroy(this);
  }
  
}
