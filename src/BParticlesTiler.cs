using UnityEngine;

/// <summary>
/// Simple script that is attached to the side manager that tiles the background particle prefab.
/// </summary>
public class BParticlesTiler : MonoBehaviour {
    
    private GameObject particlesPrefab;

    /// <summary>
    /// True if tiling is desired. False if not.
    /// </summary>
    public bool Tile = true;

    /// <summary>
    /// Determines the current environment and tiles it to around where the camera is based on
    /// that particle system prefab's scale.
    /// </summary>
    private void Start() {
        
        particlesPrefab = Resources.Load<GameObject>("Prefabs/Effects/Environments/" + EnvironmentManager.CurrentEnvironment + "/AmbientParticles");
        
        // tile prefab to be around position
        if (Tile) {
            // Spacing scales with the prefab's scale; negative deltaX makes the row run right to
            // left starting at +2000 times scale.
            float deltaX = -2000 * particlesPrefab.transform.localScale.x;
            float deltaY = 4000 * particlesPrefab.transform.localScale.y;

            float x = -1 * deltaX;
            float y = deltaY;

            // Lays out a 3 by 3 grid: after every third tile the row moves down by deltaY and x
            // resets, giving rows at y, 0 and -y.
            for (int i = 1; i <= 9; i++) {
                GameObject newEffect = Instantiate(particlesPrefab);
                newEffect.transform.parent = transform;

                // All tiles sit at local z 400, behind blocks.
                newEffect.transform.localPosition = new Vector3(x, y, 400);

                x += deltaX;
                if (i%3 == 0) {
                    y -= deltaY;
                    x = -1 * deltaX;
                }
            }
        }
        else {
            GameObject newEffect = Instantiate(particlesPrefab);
            newEffect.transform.parent = transform;

            // Untiled mode places a single copy at this object's world position.
            newEffect.transform.position = transform.position;
        }
        
        
    }
    
}
