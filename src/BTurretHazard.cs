/*
 * Turret that runs a cycle while visible during gameplay: a down time, a telegraph cloud that
 * scales in, a damaging beam, then a cooldown. Its collider is live only during the beam.
 * Durations are divided by TurretDifficulty. When play is not allowed, doBail shrinks the cloud
 * and beam and disables the collider. InterruptAndDisable does the same from outside and then
 * deactivates the object.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class BTurretHazard : BHazard
{
  private const float scaleTime = 0.5f;

  public GameObject Beam;
  public GameObject Cloud;
  public AudioClip TelegraphSound;
  public AudioClip ActiveSound;
  public AudioClip CooldownSound;

  private Renderer rend;
  private BoxCollider2D col;

  private float downTime = 3.0f;
  private float cloudTime = 1.0f;
  private float beamTime = 1.5f;

  public void InterruptAndDisable()
  {
    StopAllCoroutines();
    BCoroutine.WaitAndPerform(doBail);
    // The delay of scaleTime plus one frame outlasts the 0.5 s shrink tweens from doBail, whose
    // completion handlers hide the cloud and beam.
    BCoroutine.WaitAndPerform(() => gameObject.SetActive(false), scaleTime + Time.deltaTime);
  }

  private void Awake()
  {
    col = GetComponent<BoxCollider2D>();
    rend = GetComponent<Renderer>();
  }

  private IEnumerator Start()
  {
    turnOffBeam();
    turnOffClouds();
    yield return new WaitForSeconds(0.1f);
    // Example: TurretDifficulty 1.5 gives 2 s down, about 0.67 s of cloud and 1 s of beam.
    downTime /= BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.TurretDifficulty;
    cloudTime /= BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.TurretDifficulty;
    beamTime /= BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.TurretDifficulty;
  }

  private void OnEnable()
  {
    StartCoroutine(LoopTurretBeam());
  }

  private void Update()
  {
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

  private void turnOffClouds()
  {
    Cloud.SetActive(false);
    Cloud.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
  }

  private void turnOffBeam()
  {
    Beam.SetActive(false);
    Beam.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
  }

  private void doBail()
  {
    // iTween calls these completion handlers by name on this object, so turnOffClouds and
    // turnOffBeam must keep those names.
    iTween.ScaleTo(Cloud, iTween.Hash("y", 0.0f, "time", scaleTime, "oncomplete", "turnOffClouds", "oncompletetarget", gameObject));
    iTween.ScaleTo(Beam, iTween.Hash("y", 0.0f, "time", scaleTime, "oncomplete", "turnOffBeam", "oncompletetarget", gameObject));
    col.enabled = false;
  }

  private bool checkIfShouldBail()
  {
    if (!BGameStateManager.PlayerAllowedToPlay)
    {
      doBail();
      return true;
    }
    return false;
  }

  private IEnumerator LoopTurretBeam()
  {
    float delay = Random.Range(0f, 0.3f);
    yield return new WaitForSeconds(delay);
    while (true)
    {
      // Off-screen turrets only wait a frame each pass.
      if (BGameStateManager.CurrentGameState == GameState.Gameplay && rend.isVisible)
      {
        // Each cycle starts hidden and harmless, so a bail's continue restarts from that state.
        turnOffBeam();
        turnOffClouds();
        col.enabled = false;
        yield return new WaitForSeconds(downTime / 2.0f);
        if (checkIfShouldBail()) continue;
        PlaySoundIfVisible(TelegraphSound, 1f);
        Cloud.SetActive(true);
        iTween.ScaleTo(Cloud, iTween.Hash("y", 1.0f, "time", scaleTime));
        yield return new WaitForSeconds(cloudTime);
        if (checkIfShouldBail()) continue;
        PlaySoundIfVisible(ActiveSound, 0.7f);
        Beam.SetActive(true);
        // The cloud is hidden once the beam has finished growing.
        iTween.ScaleTo(Beam, iTween.Hash("y", 1.0f, "time", scaleTime, "oncomplete", "turnOffClouds", "oncompletetarget", gameObject));
        // The collider turns on 0.125 s into the beam's growth.
        yield return new WaitForSeconds(scaleTime / 4f);
        // Moves the collider's object from 1 unit higher back into place over one fixed step as
        // the collider turns on.
        iTween.MoveFrom(col.gameObject, iTween.Hash("y", col.transform.position.y + 1.0f, "time", Time.fixedDeltaTime));
        col.enabled = true;
        yield return new WaitForSeconds(beamTime);
        if (checkIfShouldBail()) continue;
        PlaySoundIfVisible(CooldownSound, 0.7f);
        iTween.ScaleTo(Beam, iTween.Hash("y", 0.0f, "time", scaleTime, "oncomplete", "turnOffBeam", "oncompletetarget", gameObject));
        // The collider turns off as the beam starts to shrink, ahead of the second half of the
        // down time.
        col.enabled = false;
        yield return new WaitForSeconds(downTime / 2.0f);
        if (checkIfShouldBail()) continue;
      }
      yield return null;
    }
  }
}
