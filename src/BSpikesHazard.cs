/*
 * Spike trap that runs a cycle while visible during gameplay: down, rattle, extend, hold up,
 * retract. Its collider is enabled only from extend to retract. Phase times are divided by
 * SpikesDifficulty. After each wait, checkIfShouldBail settles the animation and disables the
 * collider if play is not allowed, and the cycle starts over. When gameplay ends, the loop
 * restarts itself and waits for gameplay to return.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class BSpikesHazard : BHazard
{
  public AudioClip RattleSound;
  public AudioClip ExtendSound;
  public AudioClip RetractSound;

  private tk2dSpriteAnimator animator;
  private BoxCollider2D col;
  private Renderer rend;

  private float DownTime = 2.0f;
  private float RattleTime = 1.0f;
  private float UpTime = 0.5f;

  private void Awake()
  {
    animator = GetComponent<tk2dSpriteAnimator>();
    col = GetComponent<BoxCollider2D>();
    rend = GetComponent<Renderer>();
  }

  private void Start()
  {
    // Example: SpikesDifficulty 2 gives 1 s down, 0.5 s rattle and 0.25 s up. OnEnable starts the
    // loop before Start runs, but the loop yields before reading these times.
    DownTime /= BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.SpikesDifficulty;
    RattleTime /= BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.SpikesDifficulty;
    UpTime /= BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.SpikesDifficulty;
  }

  private void OnEnable()
  {
    StartCoroutine(LoopSpikes());
  }

  private void Update()
  {
    // Covers frames between bail checks, when play stops mid-phase.
    if (!BGameStateManager.PlayerAllowedToPlay)
    {
      col.enabled = false;
    }
  }

  private void PlaySoundIfVisible(AudioClip _sound, float _volume)
  {
    if (rend.isVisible)
    {
      BAudioManager.Instance.CreateAndPlayAudio(_sound, false, _volume, AudioType.Sfx);
    }
  }

  private bool checkIfShouldBail()
  {
    if (!BGameStateManager.PlayerAllowedToPlay)
    {
      if (animator.CurrentClip != null)
      {
        // Spikes that are up or extending play the retract clip. Otherwise the trap jumps straight
        // to DownHold.
        if (animator.CurrentClip.name == "UpHold" || animator.CurrentClip.name == "Extend")
        {
          PlaySoundIfVisible(RetractSound, 0.5f);
          animator.Play("Retract");
        }
        else
        {
          animator.Play("DownHold");
        }
      }
      col.enabled = false;
      return true;
    }
    return false;
  }

  private IEnumerator LoopSpikes()
  {
    while (BGameStateManager.CurrentGameState != GameState.Gameplay)
    {
      yield return null;
    }
    yield return new WaitForSeconds(Random.value);
    // Clip length is frame count over fps. For example, 6 frames at 12 fps is 0.5 s.
    float extendTime = animator.GetClipByName("Extend").frames.Length / animator.GetClipByName("Extend").fps;
    float retractTime = animator.GetClipByName("Retract").frames.Length / animator.GetClipByName("Retract").fps;
    while (BGameStateManager.CurrentGameState == GameState.Gameplay)
    {
      // Off-screen spikes fall through to a one-frame wait and do not cycle.
      if (BGameStateManager.CurrentGameState == GameState.Gameplay && rend.isVisible)
      {
        yield return new WaitForSeconds(DownTime / 2.0f);
        if (checkIfShouldBail()) continue;
        PlaySoundIfVisible(RattleSound, 0.7f);
        animator.Play("Rattle");
        yield return new WaitForSeconds(RattleTime);
        if (checkIfShouldBail()) continue;
        PlaySoundIfVisible(ExtendSound, 0.5f);
        animator.Play("Extend");
        // Moves the collider's object from 1 unit higher back into place over one fixed step as
        // the collider turns on.
        iTween.MoveFrom(col.gameObject, iTween.Hash("y", col.transform.position.y + 1.0f, "time", Time.fixedDeltaTime));
        col.enabled = true;

        // The object slides to local y 0 over the length of the extend clip.
        iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", extendTime, "islocal", true));

        yield return new WaitForSeconds(extendTime);
        if (checkIfShouldBail()) continue;
        animator.Play("UpHold");
        yield return new WaitForSeconds(UpTime);
        if (checkIfShouldBail()) continue;
        PlaySoundIfVisible(RetractSound, 0.5f);
        animator.Play("Retract");
        col.enabled = false;
        yield return new WaitForSeconds(retractTime);
        if (checkIfShouldBail()) continue;
        animator.Play("DownHold");
        yield return new WaitForSeconds(DownTime / 2.0f);
        if (checkIfShouldBail()) continue;
      }
      yield return null;
    }
    // Reached when gameplay ends. The new loop waits at the top until gameplay resumes.
    StartCoroutine(LoopSpikes());
  }
}
