// Stand-in for the Area730 Android local notifications plug-in (Area730.Notifications): scheduled notifications
// are kept in a list, as the device would keep them; nothing is ever posted.
using System;
using System.Collections.Generic;

namespace Area730.Notifications {
	public class Notification {
		public int Id; public string Title, Message, Ticker, SmallIcon, LargeIcon;
		public TimeSpan Delay; public bool AlertOnlyOnce, AutoCancel; public int Defaults;
	}

	public class NotificationBuilder {
		readonly Notification n;
		public NotificationBuilder(int id, string title, string body) { n = new Notification { Id = id, Title = title, Message = body }; }
		public NotificationBuilder setAlertOnlyOnce(bool v) { n.AlertOnlyOnce = v; return this; }
		public NotificationBuilder setAutoCancel(bool v) { n.AutoCancel = v; return this; }
		public NotificationBuilder setDefaults(int v) { n.Defaults = v; return this; }
		public NotificationBuilder setDelay(TimeSpan v) { n.Delay = v; return this; }
		public NotificationBuilder setLargeIcon(string v) { n.LargeIcon = v; return this; }
		public NotificationBuilder setSmallIcon(string v) { n.SmallIcon = v; return this; }
		public NotificationBuilder setTicker(string v) { n.Ticker = v; return this; }
		public Notification build() => n;
	}

	public static class AndroidNotifications {
		/// <summary>Pending notifications; scheduling an id again replaces the earlier one.</summary>
		public static readonly List<Notification> Scheduled = new List<Notification>();
		static AndroidNotifications() { UnityEngine.Engine.OnReset += Scheduled.Clear; }
		public static void scheduleNotification(Notification n) { Scheduled.RemoveAll(x => x.Id == n.Id); Scheduled.Add(n); }
		public static void cancelAll() => Scheduled.Clear();
		/// <summary>Clears posted notifications from the tray; none are posted here.</summary>
		public static void clearAll() { }
	}
}
