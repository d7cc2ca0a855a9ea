/*
 * Shakes the object tagged "Scaffolding" with iTween, at one of three preset strengths or at a
 * strength and duration the caller gives. The static Instance finds or creates a "Static
 * Behaviours" object and adds this component to it on first access. Awake caches the tagged
 * object, and OnDestroy clears the static so that the next access builds a new instance. Every
 * shake method logs a warning instead of shaking when no tagged object was found.
 */
using UnityEngine;

public class BCameraShake : MonoBehaviour
{
    private static BCameraShake instance;
    private GameObject mainEncounterCamera;

    #region UnityMessages
    public static BCameraShake Instance
    {
        get
        {
            // Unity's overloaded == also reports a destroyed component as null, so a destroyed
            // instance is replaced here rather than returned.
            if (instance == null)
            {
                GameObject go = GameObject.Find("Static Behaviours");

                if (go == null)
                {
                    go = new GameObject("Static Behaviours");
                }

                // On an active object AddComponent runs Awake at once, so the tagged object is
                // looked up before the new instance is returned.
                instance = go.AddComponent<BCameraShake>();
            }

            return instance;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // The lookup runs only once, so a "Scaffolding" object created after this point is not
        // picked up.
        mainEncounterCamera = GameObject.FindGameObjectWithTag("Scaffolding");
    }

    void OnDestroy()
    {
        // Clearing the static here makes the next Instance call add a fresh component instead of
        // returning a destroyed one.
        instance = null;
    }
    #endregion

    #region CustomFunctions
    public void SmallShake()
    {
        // Only x and y get an amount and z stays 0, so the shake never moves along the view axis:
        // 5 units for 0.08 s here, 10 for 0.1 s in MediumShake and 30 for 0.4 s in BigShake.
        Vector3 shakevector = new Vector3(5f, 5f, 0f);

        if (mainEncounterCamera != null)
        {
            iTween.ShakePosition(
                mainEncounterCamera,
                shakevector,
                0.08f
                );
        }
        else
        {
            Debug.LogWarning("CANNOT SHAKE CAMERA - camera reference is null");
        }
    }

    public void MediumShake()
    {
        Vector3 shakevector = new Vector3(10f, 10f, 0f);

        if (mainEncounterCamera != null)
        {
            iTween.ShakePosition(
                mainEncounterCamera,
                shakevector,
                0.1f
                );
        }
        else
        {
            Debug.LogWarning("CANNOT SHAKE CAMERA - camera reference is null");
        }
    }

    public void BigShake()
    {

        Vector3 shakevector = new Vector3(30f, 30f, 0f);

        if (mainEncounterCamera != null)
        {
            iTween.ShakePosition(
                mainEncounterCamera,
                shakevector,
                0.4f
                );
        }
        else
        {
            Debug.LogWarning("CANNOT SHAKE CAMERA - camera reference is null");
        }
    }

    /// <summary>
    /// Same as the presets, but the caller picks both the per-axis amount and the duration.
    /// </summary>
    public void CustomShake(Vector3 _shakeAmount, float _shakeDuration)
    {
        if (mainEncounterCamera != null)
        {
            iTween.ShakePosition(
                mainEncounterCamera, 
                _shakeAmount, 
                _shakeDuration);
        }
        else
        {
            Debug.LogWarning("CANNOT SHAKE CAMERA - camera reference is null");
        }
    }
    #endregion
}
