/*
 * Exposes a public, parameterless method that returns without doing anything.
 */
using UnityEngine;

public class BTapToSkipStory : MonoBehaviour {
    public void SkipStoryForEditor() {
    }
}
