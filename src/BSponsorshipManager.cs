using UnityEngine;
using System.Collections;

/// <summary>
/// Sponsor images of the running campaign, by placement key.
/// </summary>
public class BSponsorshipManager : MonoBehaviour
{
	/// <summary>
	/// Rounds to wait before the gameplay sponsor image shows again; 0 shows it this round.
	/// </summary>
	public static int RoundsTilCanSeeGameplaySponsorship;

	/// <summary>
	/// Null when no campaign runs; a key the campaign lacks reads null.
	/// </summary>
	public static Hashtable ImageMapping
	{
		get
		{
			var images = SponsorCampaigns.Images;
			return images == null ? null : new Hashtable(images);
		}
	}

	public static Sprite GetSponsorImage(string _key)
	{
		Hashtable mapping = ImageMapping;
		return mapping == null ? null : mapping[_key] as Sprite;
	}
}
