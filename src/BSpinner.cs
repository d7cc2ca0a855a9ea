/*
 * Runs a one-shot reel that lands on the next game environment and then destroys itself.
 * SpinAndDecide is the coroutine to start: it advances EnvironmentManager, slides the Container
 * child in, and tweens the Scroller's local y down by a distance picked from the new environment.
 * Each spin frame goes through superUpdateScroller, which wraps items that leave the visible band
 * to the other end before updateScoller moves the Scroller. Start must have run first, since it
 * sets initialX and SpinTime.
 */
using System.Linq;
using UnityEngine;
using System.Collections;

public class BSpinner : MonoBehaviour
{
    public RectTransform[] Items;
    public GameObject Scroller;
    public GameObject RedArrow;
    public GameObject GreenArrow;
    public AudioClip LoopSFX;
    public AudioClip StopSFX;

    public float SpinTime { get; private set; }

    /// <summary>
    /// Container's starting local x, restored when the spinner slides out.
    /// </summary>
    private float initialX;
    /// <summary>
    /// +1 when the Scroller's y last fell or held, -1 when it rose; superUpdateScroller reads it to
    /// pick which end items wrap to.
    /// </summary>
    private float previousValueChange = 1f;

    void Start()
    {
        var container = transform.gameObject.transform.FindChild("Container").gameObject;
        initialX = container.transform.localPosition.x;
        // The spin lasts exactly as long as the loop clip, so the stop sound and the settle begin
        // as that clip ends.
        SpinTime = LoopSFX.length;
    }

    public IEnumerator SpinAndDecide()
    {
        // Wait 1 frame to let the arrow update position
        yield return null;

        EnvironmentManager.SwitchToNextEnvironment();

        easeSpinnerIn(0, iTween.EaseType.easeOutBack);

        // Spacing of the first two items, so Items needs at least two entries laid out evenly.
        float step = Mathf.Abs(Items[0].transform.localPosition.y - Items[1].transform.localPosition.y);
        // Sixteen whole steps plus an environment offset: with step 100, Space gives 1800 and Lava
        // stays at 1600.
        float movement = 16 * step;

        switch(EnvironmentManager.CurrentEnvironment)
        {
            case GameEnvironment.Grass: movement += 1 * step; break;
            case GameEnvironment.Space: movement += 2 * step; break;
            case GameEnvironment.Ice:   movement += 3 * step; break;
            case GameEnvironment.Lava:  break;
        }

        // Overshoots by 1% (to -1818 for 1800) so the settle below can bounce back to the exact
        // stop.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0,
                                               "to", -movement * 1.01f,
                                               "time", SpinTime,
                                               "onupdate", "superUpdateScroller",
                                               "easeType", iTween.EaseType.easeOutQuad));

        BAudioManager.Instance.CreateAndPlayAudio(LoopSFX, false, 1.0f, AudioType.Sfx, 0.0);

        yield return new WaitForSeconds(SpinTime);

        BAudioManager.Instance.CreateAndPlayAudio(StopSFX, false, 1.0f, AudioType.Sfx, 0.0);

        // Settle wobble through -1.01, -0.995, -1.002 and -1.0 times movement, e.g. -1818, -1791,
        // -1803.6, -1800; these call updateScoller directly, so no items wrap during it.
        yield return StartCoroutine(goToPosAndWait(-movement * 1.01f, -movement * 0.995f, 0.25f));
        yield return StartCoroutine(goToPosAndWait(-movement * 0.995f, -movement * 1.002f, 0.15f));
        yield return StartCoroutine(goToPosAndWait(-movement * 1.002f, -movement, 0.1f));

        RedArrow.SetActive(false);
        GreenArrow.SetActive(true);

        yield return StartCoroutine(easeSpinnerOut(initialX, iTween.EaseType.easeInBack));

        Destroy(gameObject);
    }

    private void superUpdateScroller(float _value)
    {
        // All items are taken to share the first one's height; they wrap once 1.25 heights past
        // the Scroller parent's origin.
        float height = Items.First().rect.height;
        float destroyCreateBoundary = 1.25f * height;
        // Sorted once when the loop starts; the inner queries re-sort so an item moved earlier in
        // this pass counts as the new end.
        var sortedItems = Items.OrderByDescending(i => i.transform.localPosition.y);

        foreach(var item in sortedItems)
        {
            var localPos = Scroller.transform.parent.InverseTransformPoint(item.transform.position);

            // Move it
            if(previousValueChange >= 0)
            {
                // it's going up
                if(localPos.y < -destroyCreateBoundary)
                {
                    // Reel falling: an item below the band goes one height above the current
                    // topmost item.
                    var first = Items.OrderByDescending(i => i.transform.localPosition.y).First();
                    item.transform.localPosition = first.transform.localPosition + Vector3.up * height;
                }
            }
            else
            {
                // it's going down
                if(localPos.y > destroyCreateBoundary)
                {
                    // Reel rising: an item above the band goes one height below the current lowest
                    // item.
                    var first = Items.OrderBy(i => i.transform.localPosition.y).First();
                    item.transform.localPosition = first.transform.localPosition - Vector3.up * height;
                }
            }
        }

        // The direction used above is from the previous frame, because previousValueChange changes
        // only here, after wrapping.
        updateScoller(_value);
    }

    private void updateScoller(float _value)
    {
        // A rising value gives -1, a falling or equal one +1.
        previousValueChange = _value > Scroller.transform.localPosition.y ? -1 : 1;

        Scroller.transform.localPosition = new Vector3(Scroller.transform.localPosition.x, _value, Scroller.transform.localPosition.z);
    }

    private void easeSpinnerIn(float _targetX, iTween.EaseType _type)
    {
        var container = transform.gameObject.transform.FindChild("Container").gameObject;
        iTween.MoveTo(container, iTween.Hash("x", _targetX, "easetype", _type, "time", 0.5f, "islocal", true));

        BAudioManager.Instance.PlayMenuWhooshSFX(true);
    }

    private IEnumerator goToPosAndWait(float _start, float _end, float _time)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", _start,
                                               "to", _end,
                                               "time", _time,
                                               "onupdate", "updateScoller",
                                               "easeType", iTween.EaseType.easeInOutQuad));

        yield return new WaitForSeconds(_time);
    }

    /// <summary>
    /// Waits 0.3s, slides Container back, then holds 1.1s so the caller's yield ends after the
    /// slide finishes.
    /// </summary>
    private IEnumerator easeSpinnerOut(float _targetX, iTween.EaseType _type)
    {
        var container = transform.gameObject.transform.FindChild("Container").gameObject;

        yield return new WaitForSeconds(0.3f);

        iTween.MoveTo(container, iTween.Hash("x", _targetX, "easetype", _type, "time", 0.5f, "islocal", true));

        BAudioManager.Instance.PlayMenuWhooshSFX(false);

        yield return new WaitForSeconds(1.1f);
    }
}
