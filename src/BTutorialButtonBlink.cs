using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Blinks the left and right tutorial button images in turn. Outside the tutorial, Start destroys
/// the object. Otherwise it waits for BTutorialController.CanStartBlinkingHalves and starts
/// doBlink. Each doBlink pass fades the left image in and out, then the right one, increments the
/// count and starts a new pass. Passes stop when both sides are stopped, or once the count passes
/// blinkCountCap while stopBlinksOnTap is false.
/// </summary>
public class BTutorialButtonBlink : MonoBehaviour 
{
    private const int blinkCountCap = 5;
    public Image LeftButton, RightButton;
    private int blinkCount;
    /// <summary>
    /// The rgb values never change and only alpha moves between 0 and a.
    /// </summary>
    private float r = 255f;
    private float g = 255f;
    private float b = 255f;
    private float a = .5f;
    private bool blinkLeft = true;
    private bool blinkRight = true;
    private bool stopBlinksOnTap = false;

    /// <summary>
    /// It has an effect only when stopBlinksOnTap is true, and this class never sets it to true.
    /// </summary>
    public void StopBlinkLeft()
    {
        if (stopBlinksOnTap)
        {
            blinkLeft = false;
            LeftButton.color = Color.clear;
        }
    }

    public void StopBlinkRight()
    {
        if (stopBlinksOnTap)
        {
            blinkRight = false;
            RightButton.color = Color.clear;
        }
    }

    IEnumerator Start()
    {
        if (!ChunkGenerator.GenerateTutorial)
        {
            blinkLeft = blinkRight = false;
            // Destroy takes effect at the end of the frame. Clearing both flags makes doBlink exit
            // at once if it is reached first.
            Destroy(gameObject);
        }

        while (!BTutorialController.CanStartBlinkingHalves)
        {
            yield return null;
        }
        StartCoroutine(doBlink());
    }

    IEnumerator doBlink()
    {
        if (!blinkLeft && !blinkRight)
        {
            Destroy(gameObject);
            yield break;
        }

        // The check uses >, so with a cap of 5 the passes counted 0 to 5 all run: six passes
        // before the object is destroyed.
        if (blinkCount > blinkCountCap && !stopBlinksOnTap)
        {
            Destroy(gameObject);
            yield break;
        }

        float time = 0f;


        if (blinkLeft)
        {
            while (time < (1f / 4f))
            {
                // The lerp factor 2 * (time / 0.5) equals time / 0.25, so each fade completes in
                // 0.25 s; at 0.125 s the alpha is a / 2.
                LeftButton.color = Color.Lerp(new Color(r, g, b, 0f), new Color(r, g, b, a), 2 * (time / .5f));
                yield return null;
                time += Time.deltaTime;
            }

            time = 0;
            while (time < (1f / 4f))
            {
                LeftButton.color = Color.Lerp(new Color(r, g, b, a), new Color(r, g, b, 0f), 2 * (time / .5f));
                yield return null;
                time += Time.deltaTime;
            }
            yield return new WaitForSeconds(0.3f);
        }

        if (blinkRight)
        {
            time = 0;
            while (time < (1f / 4f))
            {
                RightButton.color = Color.Lerp(new Color(r, g, b, 0f), new Color(r, g, b, a), 2 * (time / .5f));
                yield return null;
                time += Time.deltaTime;
            }

            time = 0;
            while (time < (1f / 4f))
            {
                RightButton.color = Color.Lerp(new Color(r, g, b, a), new Color(r, g, b, 0f), 2 * (time / .5f));
                yield return null;
                time += Time.deltaTime;
            }
            yield return new WaitForSeconds(0.3f);
        }


        blinkCount++;
        // Each pass starts a new coroutine and then ends, instead of looping in place.
        StartCoroutine(doBlink());
    }
}
