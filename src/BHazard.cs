/*
 * Trigger hazard that reacts when the player enters it during gameplay. It plays a hit sound and
 * spawns optional particles at the player. It then either uses up the player's shield or raises
 * the static hit event. Subclasses override handleHitPlayer to add their own behaviour.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]
public class BHazard : MonoBehaviour
{
  public delegate void OnHazardHitPlayer(GameObject _hazard);
  public static event OnHazardHitPlayer HandleHazardHitPlayer;

  public AudioClip HitSound;
  public GameObject HitParticles;

  private void OnTriggerEnter2D(Collider2D _other)
  {
    // Hits are ignored while the player is in an elevator or already has a BInvulnerable
    // component.
    if (_other.CompareTag("Player") && BGameStateManager.CurrentGameState == GameState.Gameplay && !Player.InElevator
      && !Player.PlayerBlock.PlayerGameObject.GetComponent<BInvulnerable>())
    {
      handleHitPlayer();
    }
  }

  protected virtual void handleHitPlayer()
  {
    BAudioManager.Instance.CreateAndPlayAudio(HitSound, false, 1.0f, AudioType.Sfx);
    if (HitParticles != null)
    {
      var particles = Instantiate(HitParticles);
      particles.transform.position = GameObject.FindGameObjectWithTag("Player").transform.position;
    }

    // With no subscribers, the shield is not touched at all.
    if (HandleHazardHitPlayer != null)
    {
      if (!Player.PlayerBlock.BreakShield())
      {
        if (!Player.PlayerBlock.IsInvulnerable)
        {
          HandleHazardHitPlayer.Invoke(gameObject);
        }
      }
      else
      {
        // A broken shield blocks the hit. The event is not raised, the round is flagged, and
        // BInvulnerable is added to the player block's transform object.
        Player.LostShieldThisRound = true;
        Player.PlayerBlock.TransformHandle.gameObject.AddComponent<BInvulnerable>();
      }
    }
  }
}
