using UnityEngine;

/// <summary>
/// Stands in for a clip that plays in the scene (the boot video, the story animation): after Length seconds
/// it sends its end event (Message, with Argument if set) to its object, then removes itself.
/// </summary>
public class ClipEnd : MonoBehaviour
{
	public float Length;
	public string Message;
	public string Argument;
	float played;

	void Update()
	{
		played += Time.deltaTime;
		if (played < Length) return;
		Destroy(this);
		if (Argument == null) SendMessage(Message);
		else SendMessage(Message, Argument);
	}
}
