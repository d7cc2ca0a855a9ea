/*
 * Maps a scene name, such as one passed from a UI event, to the matching game-state transition.
 * "Gameplay" restarts the game, and any unrecognised string only logs a warning.
 */
using UnityEngine;

public class BTapToSkipScene : MonoBehaviour {
    public void SkipToNextScene(string _sceneToLoad) {
        if (_sceneToLoad == "Story") {
            BGameStateManager.GoToStory();
        } else if (_sceneToLoad == "Title") {
            BGameStateManager.GoToTitle(true);
        } else if (_sceneToLoad == "Collection") {
            BGameStateManager.GoToCollection();
        } else if (_sceneToLoad == "Gameplay") {
            BGameStateManager.RestartGame();
        } else {
            Debug.LogWarning("Should have loaded something by now!");
        }
    }
}
