// Stand-in for the UTNotifications plugin's Manager and ReceivedNotification: no system
// notifications here; what is posted or scheduled is kept in Manager.Instance.notifications (in
// order, replaced by id, removed when cancelled), and the badge number is kept.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
	public class ReceivedNotification
	{
		public string title;
		public string text;
		public int id;
		/// <summary>Seconds from scheduling to showing; 0 for a notification posted at once.</summary>
		public int delay;
		public IDictionary<string, string> userData;
	}

	public class Manager
	{
		static Manager instance;
		static string testRegistrationId;

		public readonly List<ReceivedNotification> notifications = new List<ReceivedNotification>();
		int badge;

		public static Manager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new Manager();
				}
				return instance;
			}
		}

		public bool NotificationsEnabled { get; private set; }

		public event Action<string, string> OnSendRegistrationId;
		public event Action<IList<ReceivedNotification>> OnNotificationsReceived;

		/// <summary>Test hook: the registration id the push service hands out (null means none).</summary>
		public static void SetTestRegistrationId(string id)
		{
			testRegistrationId = id;
		}

		/// <summary>
		/// There is no push service here: unless a test has given a registration id, none is sent
		/// and false is returned. No notifications arrive.
		/// </summary>
		public bool Initialize(bool useSandboxForTokenRegistration, int badgesToClearOnStart = 0, bool autoLoadNotificationOnStart = true)
		{
			NotificationsEnabled = true;
			if (testRegistrationId != null && OnSendRegistrationId != null)
			{
				OnSendRegistrationId("GooglePlay", testRegistrationId);
			}
			return testRegistrationId != null;
		}

		public void PostLocalNotification(string title, string text, int id, IDictionary<string, string> data)
		{
			Keep(new ReceivedNotification { title = title, text = text, id = id, userData = data });
		}

		public void ScheduleNotification(int delay, string title, string text, int id, string smallIconName)
		{
			Keep(new ReceivedNotification { title = title, text = text, id = id, delay = delay });
		}

		void Keep(ReceivedNotification notification)
		{
			CancelNotification(notification.id);
			notifications.Add(notification);
		}

		public void CancelNotification(int id)
		{
			notifications.RemoveAll(n => n.id == id);
		}

		public void CancelAllNotifications()
		{
			notifications.Clear();
		}

		/// <summary>Hiding takes a shown notification off the screen; nothing is on a screen here.</summary>
		public void HideNotification(int id)
		{
		}

		public void HideAllNotifications()
		{
		}

		public void SetNotificationsEnabled(bool enabled)
		{
			NotificationsEnabled = enabled;
		}

		public int GetBadge()
		{
			return badge;
		}

		public void SetBadge(int value)
		{
			badge = value;
		}
	}
}
