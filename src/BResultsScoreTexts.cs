/*
 * Animates the score on the results screen. Start records and saves a new best before anything is
 * shown. After the shared curtain delay it counts the score up from 0 with iTween. It reports to
 * Game Center near the end of the count. For a new record it plays a cheer, shakes and pulses the
 * best label, fires particles, reveals the new best and plays the announcer.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using YieldInstructionSpace;

public class BResultsScoreTexts : MonoBehaviour 
{
	/// <summary>
	/// Scores above this play one long tick clip. Scores up to this play a single tick for each
	/// step of the count.
	/// </summary>
	const int threshholdToPlaySingleTick = 9;
	public Text ScoreText;
	public Text BestText;
	public AudioClip ScoreTickSound;
	public AudioClip ScoreTickSingleSound;
	public AudioClip AnnouncerHighScoreVO;
	public AudioClip CrowdCheerSound;
	public ParticleSystem NewRecordPfx;

	private float scoreTickTime = 0;
	private bool isNewRecord = false;
	private int oldScoreLabelValue;
	private uint currentScore;
	
	private IEnumerator Start()
	{
		currentScore = ScoreManager.CurrentScore;

		ScoreText.text = "SCORE: 0";
		// The old best is shown first. The label only changes to the new value during the record
		// animation.
		BestText.text = "BEST: " + ScoreManager.BestScore.ToString();
		
		//check for new record
		if (ScoreManager.CurrentScore > ScoreManager.BestScore)
        {
			ScoreManager.BestScore = ScoreManager.CurrentScore;
			SaveLoadManager.Save();
			isNewRecord = true;
		}
		yield return new WaitForSeconds(BResultsCallback.WaitForCurtainsTime);

		//start count up and score tick
		if (currentScore > threshholdToPlaySingleTick)
		{
			BAudioManager.Instance.CreateAndPlayAudio(ScoreTickSound, false, .6f, AudioType.Sfx, 0);
			scoreTickTime = ScoreTickSound.length;
		}
		else
		{
			// Count time grows with the score so each tick has room. For example, 5 points with a
			// 0.2 s tick take 5 × 0.2 × 0.9 = 0.9 s, and a score of 0 takes 0 s.
			scoreTickTime = (float)currentScore * ScoreTickSingleSound.length * .9f;
		}
		iTween.ValueTo(ScoreText.gameObject, iTween.Hash("from", 0, "to", (int)currentScore, "time", scoreTickTime, "onupdatetarget", gameObject, "onupdate", "updateScoreText"));

		//wait until score is done tallying
		yield return new WaitForSeconds(scoreTickTime * .95f);

		//send to game center
		BGameCenterManager.ReportScore();

		//highscore banner if it's a new record
		if (isNewRecord)
		{
			AudioSource cheerAS = BAudioManager.Instance.CreateAndPlayAudio(CrowdCheerSound, false, 0, AudioType.Sfx, 0);
			iTween.AudioTo(cheerAS.gameObject, iTween.Hash("volume", .7f, "time", .4f));
			iTween.AudioTo(cheerAS.gameObject, iTween.Hash("volume", 0f, "time", cheerAS.clip.length - .4f, "delay", .4f));
			
			iTween.ShakeRotation(BestText.gameObject, iTween.Hash("z", 10f, "time", .5f));
			iTween.ScaleTo(BestText.gameObject, iTween.Hash("scale", Vector3.one * 1.25f, "time", .15f, "easetype", iTween.EaseType.easeInQuad));
			yield return new WaitForSeconds(.15f);
			NewRecordPfx.Play(true);
			BestText.text = "BEST: " + ScoreManager.BestScore.ToString();
			iTween.ScaleTo(BestText.gameObject, iTween.Hash("scale", Vector3.one, "time", .5f, "easetype", iTween.EaseType.easeInOutQuad));
			yield return new WaitForSeconds(.3f);
			BAudioManager.Instance.CreateAndPlayAudio(AnnouncerHighScoreVO, false, 0.7f, AudioType.Sfx, 0);
		}
	}

	private void updateScoreText(int _score)
	{
		// iTween calls this every frame, often with the same integer, so the label and tick change
		// only when the value moves.
		if (oldScoreLabelValue != _score)
		{
			ScoreText.text = "SCORE: " + _score.ToString();
			if (currentScore <= threshholdToPlaySingleTick)
				BAudioManager.Instance.CreateAndPlayAudio(ScoreTickSingleSound, false, .6f, AudioType.Sfx, 0);
			oldScoreLabelValue = _score;
		}
	}
}
