/*
 * Mirrors Player's key-count event into KeyText. When the count rises, the parent pops to 1.5× and
 * eases back over 1.4 s.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class BUpdateKeyUI : MonoBehaviour {
    public Text KeyText;
    /// <summary>
    /// Starts at 0 and is not seeded in Start, so the first event with any positive count triggers
    /// the pop.
    /// </summary>
    uint currHudKeyCount;

    void Start() {
        Player.HandleKeyCountChange += updateKeyText;
    }

    void OnDestroy() {
        Player.HandleKeyCountChange -= updateKeyText;
    }

    void updateKeyText(uint _keyCount) {
    	if (_keyCount > currHudKeyCount) {
    		iTween.Stop(KeyText.transform.parent.gameObject);
			KeyText.transform.parent.transform.localScale = 1.5f * Vector3.one;
    		StartCoroutine(delay());
    	}
        KeyText.text = _keyCount.ToString();
        currHudKeyCount = _keyCount;
    }

    IEnumerator delay() {
        // Unlike the coin label, this shrink tween follows the time scale.
        yield return null;
    	iTween.ScaleTo(KeyText.transform.parent.gameObject, iTween.Hash("scale", Vector3.one, "time", 1.4f));
    }
}
