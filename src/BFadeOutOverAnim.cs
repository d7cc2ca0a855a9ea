/*
 * Each time the object is enabled it waits 0.2 s, sets the default clip's fps, and fades the
 * sprite color to FadeOutColor over the clip's length. It then hands the object back to
 * PoolHandle, or destroys it after DestroyDelay when there is no pool.
 */
using UnityEngine;
using System.Collections;

public class BFadeOutOverAnim : MonoBehaviour
{
    public Color FadeOutColor;
    public int AnimSpeedInFps = 15;
    public ObjectPool PoolHandle;
    public float DestroyDelay = 0.2f;

    tk2dSpriteAnimator animator;
    tk2dSprite sprite;

    #region UnityMessages
    void Awake()
    {
        animator = GetComponent<tk2dSpriteAnimator>();
        sprite = GetComponent<tk2dSprite>();
    }

    void OnEnable()
    {
        StartCoroutine(fade());
    }
    #endregion

    #region RaiiFunctions
    IEnumerator fade()
    {
        yield return new WaitForSeconds(.2f);
        float timer = 0f;
        // The clip's fps is overwritten, so the clip itself plays at AnimSpeedInFps and the fade
        // length is computed from the same value.
        animator.DefaultClip.fps = AnimSpeedInFps;
        float animLength = animator.DefaultClip.frames.Length / animator.DefaultClip.fps;
        Color colorToFade = sprite.color;
        while (timer <= animLength)
        {
            // The divisor is animLength - 0.2, so the color reaches FadeOutColor 0.2 s before the
            // loop ends, and Lerp clamps t at 1 after that; with animLength 0.8 the fade is
            // complete at 0.6 s.
            sprite.color = Color.Lerp(colorToFade, FadeOutColor, timer / (animLength - .2f));
            yield return null;
            timer += Time.deltaTime;
        }
        sprite.color = FadeOutColor;
        if (PoolHandle != null)
        {
            PoolHandle.Release(gameObject);
            // Because the handle is cleared after release, a later enable of this object takes the
            // Destroy branch unless PoolHandle is assigned again.
            PoolHandle = null;
        }
		else
		{
			Debug.Log("wrong break or crate");
			Destroy(gameObject, DestroyDelay);
		}
    }


    #endregion
}
