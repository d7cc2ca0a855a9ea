/*
 * Plays a button press on a tk2d sprite: over 0.1 s it squashes the scale toward (1, 0.5, 1) and
 * moves the object 47 units down, then removes this component.
 */
using UnityEngine;
using System.Collections;

public class BDepressButton : MonoBehaviour 
{
    public void Depress()
    {
        StartCoroutine(depress());
    }

    IEnumerator depress()
    {
        tk2dSprite sprite = GetComponent<tk2dSprite>();
        float timer = 0f;
        Vector3 oldScale = sprite.scale;
        Vector3 targetScale = new Vector3(1f, 0.5f, 1f);
        Vector3 oldPos = transform.position;
        Vector3 targetPos = transform.position + Vector3.up * -47f;
        
        while (timer < 0.1f)
        {
            // t is timer / 0.1, so at 0.05 s the sprite is halfway between its old scale and the
            // squashed scale.
            sprite.scale = Vector3.Lerp(oldScale, targetScale, timer / 0.1f);
            transform.position = Vector3.Lerp(oldPos, targetPos, timer / 0.1f);
            yield return null;
            timer += Time.deltaTime;
        }
        // Destroy(this) removes only this component; the object stays in the last pose the loop
        // set.
        Destroy(this);
    }
}
