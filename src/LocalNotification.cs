/*
 * A thin wrapper over the Area730 Android notifications plugin. SendNotification builds one
 * notification and schedules it after a delay, and CancelAllNotifications removes them.
 */
using UnityEngine;
using Area730.Notifications;
using System;

internal static class LocalNotification 
{
	/// <summary>
	/// The id comes from GameNotifications' fixed blocks, and the game name is used as both title
	/// and ticker.
	/// </summary>
	public static void SendNotification( int id, TimeSpan delay, string title, string message )
	{
		// set notifications up
		NotificationBuilder builder = new NotificationBuilder( id, title, message );
		builder
			.setAlertOnlyOnce( true )
			.setAutoCancel( true )
			.setDefaults( -1 )
			.setDelay( delay )
			.setLargeIcon( "notify_icon_large" )
			.setSmallIcon( "notify_icon_small" )
			.setTicker( "Super Slime Blitz" );

		// queues a notification to be posted at the specified time    
		AndroidNotifications.scheduleNotification( builder.build() );  
	}

	public static void CancelAllNotifications()
	{
		AndroidNotifications.cancelAll();
		AndroidNotifications.clearAll();
	}
}
