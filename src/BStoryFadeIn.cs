/*
 * On its first frame update, asks the scene manager to start the fade-in and then removes this
 * component, so the call happens once.
 */
using UnityEngine;

public class BStoryFadeIn : MonoBehaviour {
    void Update() {
        BSceneManager.Instance.StartFadeInOnly();
        Destroy(this);
    }
}
