/*
 * Blinks the sprite's alpha for three seconds once added, then restores the original colour and
 * removes only this component.
 */
using UnityEngine;


public class BInvulnerable : MonoBehaviour
{
	const float blinkSpeed = 10f;
	const float invulnerableTime = 3f;

	private float timer = 0f;

	private tk2dSprite sprite;
	private Color oldColor;

	private void Awake()
	{
		sprite = GetComponent<tk2dSprite>();
		oldColor = sprite.color;
	}

	private void Update()
	{
		if(timer < invulnerableTime)
		{
			// PingPong swings alpha between 0 and the original alpha, driven by game time scaled
			// by blinkSpeed.
			sprite.color = new Color(oldColor.r, oldColor.g, oldColor.b, Mathf.PingPong(Time.time * blinkSpeed, oldColor.a));
			timer += Time.deltaTime;
		}
		else
		{
			sprite.color = oldColor;
			Destroy(this);
		}
	}
}
