/*
 * Rebuilds the whole schedule of local reminders. Each call first cancels everything pending.
 * Then, if the player allows notifications, it schedules free-gift, boost-charge and play
 * reminders through LocalNotification. AllowNotifications is saved and restored by SaveLoadManager
 * as allowPush.
 */
using UnityEngine;
using System;

/// <summary>
/// Notification manager to organize everything.
/// </summary>
public static class GameNotifications
{
	/// <summary>
	/// Each reminder family owns its own block of ids (10-12, 20-22, 30, 40-41), so the offsets
	/// added below never collide.
	/// </summary>
	private const int freeGift = 10;
	private const int boostBadge = 20;
	private const int shortTime = 30;
	private const int longTime = 40;

	const string title = "Super Slime Blitz";

	public static bool AllowNotifications = true;

	public static void CreateNotifications()
	{
		// Because this runs before the AllowNotifications check, turning notifications off and
		// calling again leaves nothing scheduled.
		ClearNotifications();

		if( AllowNotifications )
		{
			// see how much time left for free gift
			TimeSpan timeLeftTillFreeGift = GiftSpawner.HoursTillFreeGift[GiftSpawner.FreeGiftWaitTier] - ( DateTime.UtcNow - GiftSpawner.TimeSinceLastFreeGift );

			// free gift
			if( timeLeftTillFreeGift.TotalMinutes > 1 )
			{
				// The remaining wait is the tier's wait minus the time since the last gift. With a
				// 24-hour wait and 20 hours gone, these fire at 4 hours, 1 day 4 hours and 3 days
				// 4 hours. A gift that is already due, or due within a minute, gets no reminders.
				LocalNotification.SendNotification( freeGift, timeLeftTillFreeGift, title, "Your Free Gift is ready!" );
				LocalNotification.SendNotification( freeGift+1, timeLeftTillFreeGift.Add( new TimeSpan( 1, 0, 0, 0 ) ), title, "Your Free Gift is waiting!" );
				LocalNotification.SendNotification( freeGift+2, timeLeftTillFreeGift.Add( new TimeSpan( 3, 0, 0, 0 ) ), title, "What's in the box? Get your Free Gift right now!" );
			}

			// boost badge charged
			if( Player.CurrentBoostBadge != null && !Player.IsBadgeUsable( Player.CurrentBoostBadge.Type ) )
			{
				// The equipped badge's own type always matches here, so this branch is reached
				// only while that badge is not fully charged. The reminders fire when charging
				// completes, then 2 and 4 days later.
				if( Player.CurrentBoostBadge.TimeLeftTilCharged.TotalMinutes > 1 )
				{
					LocalNotification.SendNotification( boostBadge, Player.CurrentBoostBadge.TimeLeftTilCharged, title, "Your Boost is charged and ready! Play now!" );
					LocalNotification.SendNotification( boostBadge+1, Player.CurrentBoostBadge.TimeLeftTilCharged.Add( new TimeSpan( 2, 0, 0, 0 ) ), title, "Your Boost is at full charge! Come on down!" );
					LocalNotification.SendNotification( boostBadge+2, Player.CurrentBoostBadge.TimeLeftTilCharged.Add( new TimeSpan( 4, 0, 0, 0 ) ), title, "What are you waiting for? Your Boost is charged!" );
				}
			}

			// general reminder to play
			LocalNotification.SendNotification( shortTime, new TimeSpan( 2, 0, 0, 0 ), title, "It's slime time! Can you beat your high score?" );
			LocalNotification.SendNotification( longTime, new TimeSpan( 7, 0, 0, 0 ), title, "You haven't played in a while. Test your skills in Super Slime Blitz!" );
			LocalNotification.SendNotification( longTime+1, new TimeSpan( 14, 0, 0, 0 ), title, "You haven't played in a while. Test your skills in Super Slime Blitz!" );
		}
	}

	public static void ClearNotifications()
	{
		LocalNotification.CancelAllNotifications();
	}
}
