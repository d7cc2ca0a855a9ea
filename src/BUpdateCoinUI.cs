/*
 * Keeps a coin label in step with Player's coin-count event. When the count rises, the label's
 * parent pops to 1.5× and then eases back to normal size over 1.4 s.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class BUpdateCoinUI : MonoBehaviour {
    public Text CoinText;
    /// <summary>
    /// Last count shown, used to tell a gain from a spend.
    /// </summary>
    uint currHudCoinCount;

    void Start() {
        Player.HandleCoinCountChange += updateCoinText;
        // Seeded in Start so the first event is compared against the real count.
        currHudCoinCount = Player.CoinCount;
        CoinText.text = Player.CoinCount.ToString();
    }

    void OnDestroy() {
        Player.HandleCoinCountChange -= updateCoinText;
    }

    void updateCoinText(uint _coinCount) {
    	if (_coinCount > currHudCoinCount) {
    		// Stopping the running tween lets a quick second gain restart the pop from 1.5×.
    		iTween.Stop(CoinText.transform.parent.gameObject);
			CoinText.transform.parent.transform.localScale = 1.5f * Vector3.one;
    		StartCoroutine(delay());
    	}
        CoinText.text = _coinCount.ToString();
        currHudCoinCount = _coinCount;
    }

    IEnumerator delay() {
        yield return null;	// for some reason, must wait a frame to show effect
    	// ignoretimescale keeps the shrink running when time is scaled down, for example to zero.
    	iTween.ScaleTo(CoinText.transform.parent.gameObject, iTween.Hash("scale", Vector3.one, "time", 1.4f, "ignoretimescale", true));
    }
}
