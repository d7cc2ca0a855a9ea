/*
 * Projectile that destroys itself after the normal hit handling.
 */
using UnityEngine;

public class BProjectileHazard : BHazard
{
  protected override void handleHitPlayer()
  {
    base.handleHitPlayer();
    Destroy(gameObject);
  }
}
