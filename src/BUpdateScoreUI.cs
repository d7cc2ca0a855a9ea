/*
 * Mirrors ScoreManager's score event into ScoreText. Unlike the coin and key labels, it scales the
 * Text object itself rather than its parent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class BUpdateScoreUI : MonoBehaviour {
    public Text ScoreText;
    uint currHudScore;

    void Start() {
        ScoreManager.HandleScoreChange += updateScoreText;
    }

    void OnDestroy() {
        ScoreManager.HandleScoreChange -= updateScoreText;
    }

    void updateScoreText(uint _score) {
    	// A drop, such as a reset to 0, only updates the text; any rise also pops the label.
    	if (_score > currHudScore) {
    		iTween.Stop(ScoreText.gameObject);
			ScoreText.gameObject.transform.localScale = 1.5f * Vector3.one;
    		StartCoroutine(delay());
    	}
        ScoreText.text = _score.ToString();
        currHudScore = _score;
    }

    IEnumerator delay() {
    	yield return null;	// for some reason, must wait a frame to show effect
    	iTween.ScaleTo(ScoreText.gameObject, iTween.Hash("scale", Vector3.one, "time", 1.4f));
    }
}
