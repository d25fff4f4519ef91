using UnityEngine;
using System.Collections;
using UTNotifications;
using System.Collections.Generic;

/// <summary>
/// Lazily created singleton that wraps the UTNotifications Manager; the constructor is private, so
/// getInstance is the only way to obtain it.
/// </summary>
public class NotificationManager
{

    /// <summary>
    /// Fixed id shared by every hatch reminder, so scheduling a new one can replace the previous
    /// one by id.
    /// </summary>
    public static readonly int EGG_HATCH_NOTIFICATION_ID = 11;

    public const int LocalNotificationId = 1;

    protected const int ScheduledNotificationId = 2;

    protected const int RepeatingNotificationId = 3;

    protected readonly string NOTIFICATION_ICON = "notification_icon";

    /// <summary>
    /// Never assigned or read in this class.
    /// </summary>
    private static manager.HttpClientManager.RequestOnSuccess ud;

    /// <summary>
    /// Singleton instance.
    /// </summary>
    private static NotificationManager instance;

    /// <summary>
    /// List of notifications. Received while the app is closed.
    /// </summary>
    List<ReceivedNotification> m_receivedNotifications = new List<ReceivedNotification>();


    private NotificationManager()
    {
    }

    /// <summary>
    /// Get the singleton instance.
    /// </summary>
    /// <returns>The instance.</returns>
    public static NotificationManager getInstance()
    {
        if (instance == null)
        {
            instance = new NotificationManager();
        }

        return instance;
    }

    /// <summary>
    /// Init the notifications plugin.
    /// </summary>
    public void Init()
    {
        // Get the notifications handler
        Manager notificationsHandler = Manager.Instance;

        // Assign the OnSendRegistrationId event
        notificationsHandler.OnSendRegistrationId += SendRegistrationId;

        // Assign the OnNotificationsReceived event
        notificationsHandler.OnNotificationsReceived += OnNotificationsReceived;

        // Initialize the notifications handler
        bool isCommunicationWithNotificationServicesEstablished = notificationsHandler.Initialize(useSandboxForTokenRegistration : false, badgesToClearOnStart : 0, autoLoadNotificationOnStart : false);

        // Starts with notifications disabled, so callers have to enable them explicitly after
        // Init.
        SetNotificationsEnabled(false);
    }

    /// <summary>
    /// Creates an instant notification.
    /// </summary>
    /// <param name="title">Title.</param>
    /// <param name="text">Text.</param>
    protected void CreateLocalNotification(string title, string text)
    {
        // Both instant notifications carry the same fixed payload.
        IDictionary<string, string> data = new Dictionary<string, string>();
        data.Add("user", "data");

        // Always uses LocalNotificationId, so a second instant notification reuses the id of the
        // first.
        Manager.Instance.PostLocalNotification(
			title : title,
			text : text,
			id : LocalNotificationId,
			data : data
		);
    }

    /// <summary>
    /// Posts a notification with the specified delay.
    /// </summary>
    /// <param name="seconds">Delay</param>
    /// <param name="title">Title.</param>
    /// <param name="text">Text.</param>
    /// <param name="id">The id of the notification</param>
    public void CreateScheduledNotification(int seconds, string title, string text, int id)
    {
        // The delay is passed through in seconds and every scheduled notification uses the same
        // small icon name.
        Manager.Instance.ScheduleNotification(
			delay : seconds,
			title : title,
			text : text,
			id : id,
			smallIconName : NOTIFICATION_ICON
		);
    }

    /// <summary>
    /// Cancels the scheduled notification with the specified id.
    /// </summary>
    /// <param name="id">The id of the notification</param>
    protected void CancelScheduledNotification(int id)
    {
        Manager.Instance.CancelNotification(id);
    }

    /// <summary>
    /// Increments the badge on the app's icon.
    /// </summary>
    protected void IncrementBadge()
    {
        // Reads the current badge and writes it back plus one; two calls running at once could
        // both read the same value.
        Manager.Instance.SetBadge(Manager.Instance.GetBadge() + 1);
    }

    /// <summary>
    /// Removes all pending notifictations and clears the badge.
    /// </summary>
    protected void CancelAll()
    {
        // stops all notifications
        Manager.Instance.CancelAllNotifications();

        // clears the number on badge
        Manager.Instance.SetBadge(0);

        // clears the list of received notifications
        this.m_receivedNotifications.Clear();
    }

    /// <summary>
    /// Sets the notifications enabled.
    /// </summary>
    /// <param name="enabled">If notifications are supposed to be allowed or not.</param>
    public void SetNotificationsEnabled(bool enabled)
    {
        // Controlls wether the HOST app is supposed to be able to receive notifications at the moment or not
        Manager.Instance.SetNotificationsEnabled(enabled);
    }

    /// <summary>
    /// Hides the notification with the specified id.
    /// </summary>
    /// <param name="id">The id of the notification.</param>
    protected void HideNotification(int id)
    {
        Manager.Instance.HideNotification(id);
    }

    /// <summary>
    /// Hides all notifications.
    /// </summary>
    protected void HideAll()
    {
        // The stored list is cleared as well, so it only holds notifications received since the
        // last HideAll or CancelAll.
        Manager.Instance.HideAllNotifications();

        // clears the list of received notifications when there are no notifications opened
        this.m_receivedNotifications.Clear();
    }

    /// <summary>
    /// Handles the appearance of the new datatoken upon which the notification are to be send.
    /// Will also be used as a contact point to our backend. 
    /// </summary>
    /// <param name="providerName">Whether the current device is iOS or Android.</param>
    /// <param name="registrationId">The data token address which will be used to send the notification to.</param>
    protected void SendRegistrationId(string providerName, string registrationId)
    {
        // The success callback is empty, so the server's reply to the token upload is discarded.
        manager.HttpClientManager.RequestObject request = new manager.HttpClientManager.RequestObject();
        request.onSuccess += (jsonObject) =>
		{
		};

        // Forwards the provider name and token unchanged; whether it is saved depends on the HTTP
        // manager.
        manager.HttpClientManager.getInstance().SaveGCMRegistrationId(providerName, registrationId, request);;
    }

    /// <summary>
    /// Handles the notifications, which have been received since the app has been last closed.
    /// </summary>
    /// <param name="receivedNotifications">The collection of the notifications, received while the HOST app was closed.</param>
    protected void OnNotificationsReceived(IList<ReceivedNotification> receivedNotifications)
    {
        // Notifications are appended without checking for duplicates, so the same batch delivered
        // twice is stored twice.
        this.m_receivedNotifications.AddRange(receivedNotifications);
    }
    /// <summary>
    /// A delay of zero or less does nothing, which leaves any earlier hatch reminder in place.
    /// </summary>
    public void ScheduleHatchNotification(int seconds, string title, string text)
    {
        if (seconds > 0)
        {
            // Cancels first so that only one hatch reminder, the newest, is ever pending.
            CancelScheduledNotification(EGG_HATCH_NOTIFICATION_ID);
            CreateScheduledNotification(seconds, title, text, EGG_HATCH_NOTIFICATION_ID);
        }
    }
}
