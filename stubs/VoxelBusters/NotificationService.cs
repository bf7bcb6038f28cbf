// Stands in for Voxel Busters Native Plugins local notifications: scheduled notifications are kept in a list, none is ever shown.
using System;
using System.Collections;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
	[Flags]
	public enum NotificationType { Badge = 1, Sound = 2, Alert = 4 }

	public class CrossPlatformNotification
	{
		public class AndroidSpecificProperties
		{
			public string ContentTitle { get; set; }
			public string TickerText { get; set; }
			public string LargeIcon { get; set; }
		}

		internal string id;

		public string AlertBody { get; set; }
		public DateTime FireDate { get; set; }
		public string SoundName { get; set; }
		public AndroidSpecificProperties AndroidProperties { get; set; }
		public IDictionary UserInfo { get; set; }

		public string GetNotificationID()
		{
			return id;
		}
	}

	public class NotificationService
	{
		NotificationType _types;
		int _nextId;
		readonly List<CrossPlatformNotification> _scheduled = new List<CrossPlatformNotification>();

		public void RegisterNotificationTypes(NotificationType types)
		{
			_types = types;
		}

		public string ScheduleLocalNotification(CrossPlatformNotification notification)
		{
			notification.id = "notification-" + (++_nextId);
			_scheduled.Add(notification);
			return notification.id;
		}

		public void CancelLocalNotification(string id)
		{
			_scheduled.RemoveAll(n => n.id == id);
		}

		public void CancelAllLocalNotification()
		{
			_scheduled.Clear();
		}

		// Clears delivered notifications from the tray: none is ever delivered here.
		public void ClearNotifications()
		{
		}
	}
}
