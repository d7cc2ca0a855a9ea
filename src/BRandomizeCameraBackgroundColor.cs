/*
 * Sets the main camera's background to a random opaque colour on each click. The camera is looked
 * up by tag once.
 */
using UnityEngine;

public class BRandomizeCameraBackgroundColor : MonoBehaviour 
{
	private Camera mainCam;
	private void Awake()
	{
		mainCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
	}
	public void RandomizeColorOnClick()
	{
		Color newColor = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
		mainCam.backgroundColor = newColor;
	}
}
