/*
 * Logs the object's name when it is disabled or destroyed, so these lifecycle events show up in
 * the console.
 */
using UnityEngine;

public class BDisablePrinter : MonoBehaviour 
{
    void OnDestroy()
    {
        Debug.Log(name + " is being destroyed");
    }

    void OnDisable()
    {
        Debug.Log(name + " is being disabled");
    }
}
