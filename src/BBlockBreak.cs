using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections;

/// <summary>
/// Script that is attached to a Block that is visualized in gameplay when a breakable block is told to break.
/// The script notifies the packet's callbacks when the break starts and once it is complete.
/// </summary>
[Obsolete("This older version is no longer being used. See BBlockBreakAnim")]
public class BBlockBreak : MonoBehaviour {

	private bool interrupt;
	private BreakPacket breakPacket;

	/// <summary>
	/// Attaches this script to the given <see cref="Transform"/>, storing the given <see cref="BreakPacket"/>.
	/// </summary>
	/// <param name="_target">The <see cref="Transform"/> that needs processing.</param>
	/// <param name="_breakPacket">The <see cref="BreakPacket"/> that holds all our needed break related information.</param>
	public static void SetBlockToBreak(Transform _target, BreakPacket _breakPacket) {

		BBlockBreak bbm = _target.GetComponent<BBlockBreak>();
		// A block already breaking keeps its first packet; a second request is ignored.
		if (!bbm) {
			bbm = _target.gameObject.AddComponent<BBlockBreak>();
			bbm.breakPacket = _breakPacket;
		}
	}

	public void AttemptInterrupt() {
		interrupt = true;
	}

	//Starts the break routine
	private void Start() {
		StartCoroutine(doBreak());
	}

	private IEnumerator doBreak() {
		float timer = 0f;
		var targetBlock = breakPacket.Target;
		float time = breakPacket.Time;
		if (breakPacket.OnMotionStarted != null) {
			breakPacket.OnMotionStarted();
		}

		bool didTime = true;
		// The first half of the break time is a cancellable wind-up; interruption or losing play
		// permission skips the break but still fires OnMotionEnded.
		while (timer < time / 2f) {
			if (interrupt || !BGameStateManager.PlayerAllowedToPlay) {
				didTime = false;
				break;
			}
			yield return null;
			timer += Time.deltaTime;
		}
		if (didTime && !interrupt) {

			#region Break Motion

			targetBlock.Break();

			// Break can leave the block intact, e.g. a crystal taking a hit, which only shakes for
			// the second half of the time.
			if (!targetBlock.IsBroken) {
				BAudioManager.Instance.PlayRandomCrystalBreakSFX();
				GameObject breakCrystalPfx = PfxPoolManager.GetCrystalPfx();
				breakCrystalPfx.transform.position = targetBlock.TransformHandle.position;

				Vector3 translateAmount = Vector3.right * .2f * GameplayCameraSettings.BlockSize;
				Vector3 rotateAmount = Vector3.forward * 20f;
				float tweenTime = time / 2f;
				iTween.ShakePosition(targetBlock.TransformHandle.gameObject, translateAmount, tweenTime);
				iTween.ShakeRotation(targetBlock.TransformHandle.gameObject, rotateAmount, tweenTime);
			}
			else {
				// play crate / break FX
				if (targetBlock is CrateBlock) {
					GameObject crateSmoke = PfxPoolManager.GetCratePfx();
					// Effects are placed 0.6 of a block above the block centre.
					crateSmoke.transform.position = targetBlock.TransformHandle.position + new Vector3(0f, GameplayCameraSettings.BlockSize * .6f, 0f);
					BAudioManager.Instance.PlayCrateBreakSFX();

					GameObject coins = new GameObject("CoinsFromCrates instance");
					coins.transform.position = targetBlock.TransformHandle.position;
					coins.AddComponent<BCoinsFromCrates>();
				}
				else {
					GameObject breakBlockBitesPfx = PfxPoolManager.GetBreakPfx();
					breakBlockBitesPfx.transform.position = targetBlock.TransformHandle.position + new Vector3(0f, GameplayCameraSettings.BlockSize * .6f, 0f);
					BAudioManager.Instance.PlayRandomBlockBreakSFX();
				}

				var moveBlockDownFunc = new Action<Block, int>((block, offset) => {
					var pos = block.TransformHandle.position;
					// The world position is read before the model moves the block, so iTween can
					// animate from the old spot to the new one.
					World.Instance.MoveBlockDown(block);
					// Each successive block starts 0.05 s later, so the stack falls in a ripple.
					iTween.MoveFrom(block.TransformHandle.gameObject, iTween.Hash("position", pos, "time", time / 4f, "delay", offset * .05f, "easeType", iTween.EaseType.easeInQuad));
				});
				// shake the screen
				BCameraShake.Instance.MediumShake();
				// move everything above down
				var blocks = World.Instance.GetAllBlocksAbove(_target: targetBlock);
				// Blocks above are collected before removal so the lookup still starts from the
				// broken block.
				World.Instance.RemoveBlock(targetBlock);
				int i = 0;
				// Blocks drop until the first traversable block, which is included; anything above
				// it stays.
				for (; i < blocks.Count; i++) {
					var block = blocks[i];
					moveBlockDownFunc(block, i);
					if (block is TraversableBlock) {
						// Advances past the traversable so the index points at the block right
						// above it.
						i++;
						break;
					}
				}
				if (i < blocks.Count) {
					Block blockAbove = blocks[i];
					if (blockAbove != null) {
						// A pickup, enterable or elevator resting on that traversable falls with
						// it.
						if (blockAbove is PickupBlock || blockAbove is EnterableBlock || blockAbove is ElevatorBlock) {
							moveBlockDownFunc(blockAbove, i);
						}
					}
				}
			}
			#endregion

			// Waits out the remaining half so callers see the full packet time, unless play is
			// disabled.
			while (timer < time) {
				if (!BGameStateManager.PlayerAllowedToPlay) {
					break;
				}
				yield return null;
				timer += Time.deltaTime;
			}
		}

		if (breakPacket.OnMotionEnded != null) {
			breakPacket.OnMotionEnded();
		}

		// Removes only this component, leaving the block's GameObject in place.
		Destroy(this);
	}

}
