// Stand-in for the sponsorship campaign service (read through BSponsorshipManager): no campaign runs unless the
// host or a test sets Active; a campaign has placeholder images for the "boost", "collection" and "gameplay" placements.
using System.Collections.Generic;
using UnityEngine;

public static class SponsorCampaigns {
	public static readonly string[] Placements = { "boost", "collection", "gameplay" };
	public static bool Active;
	static Dictionary<string, Sprite> images;
	static SponsorCampaigns() { Engine.OnReset += () => { Active = false; images = null; }; }

	/// <summary>The running campaign's image by placement key, or null when no campaign runs.</summary>
	public static Dictionary<string, Sprite> Images {
		get {
			if (!Active) return null;
			if (images == null) {
				images = new Dictionary<string, Sprite>();
				foreach (var key in Placements) images[key] = Resources.Load<Sprite>("Sponsor/" + key);
			}
			return images;
		}
	}
}
