using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows notifications at the side or in the centre of the screen. Each one stays in
/// Notifications (see NotificationsManager) and on screen for the display time, and is written to
/// the log as "[Notification] text".
/// </summary>
public class NotificationsSystem : NotificationsManager, IServiceLocatorComponent, ILogger
{
    [SerializeField] private TextMeshProUGUI _notificationPrefab;
    [SerializeField] private Transform _sideNotificationsParent;
    [SerializeField] private Transform _centerNotificationsParent;
    [SerializeField] private float _displayTime = 5f;
    /// <summary>
    /// The message for each failure reason; a reason without one shows its name.
    /// </summary>
    [SerializeField] private List<FailureReasonLocalizedStringPair> _failureReasonMessages = new();

    public ServiceLocator MyServiceLocator { get; set; }
    public ObbeRelLogger.Logger Logger { get; set; }

    /// <summary>
    /// A notification from an NPC starts with the NPC's name.
    /// </summary>
    public void SendSideNotification(string text, NotificationType notificationType = NotificationType.Information, NPCInfo npcInfo = null)
    {
        Send(npcInfo != null ? $"{npcInfo.Name}: {text}" : text, NotificationPosition.Top, ToNotificationsType(notificationType));
    }

    public void SendCenterNotification(string text, NotificationType notificationType = NotificationType.Information)
    {
        Send(text, NotificationPosition.Middle, ToNotificationsType(notificationType));
    }

    public void SendNotificationReward(string text)
    {
        Send(text, NotificationPosition.Middle, NotificationsType.Positive);
    }

    public void SendDelayedSideNotification(string text, NotificationType notificationType, float delay)
    {
        StartCoroutine(SendSideNotificationAfter(text, notificationType, delay));
    }

    /// <summary>
    /// One warning at the side per reason.
    /// </summary>
    public void SendNotificationFailureReasons(params FailureReason[] failureReasons)
    {
        foreach (FailureReason failureReason in failureReasons)
        {
            FailureReasonLocalizedStringPair message = _failureReasonMessages.Find(pair => pair.FailureReason == failureReason);
            SendSideNotification(message != null ? (string)message.LocalizedString : failureReason.ToString(), NotificationType.Warning);
        }
    }

    private IEnumerator SendSideNotificationAfter(string text, NotificationType notificationType, float delay)
    {
        yield return new WaitForSeconds(delay);
        SendSideNotification(text, notificationType);
    }

    private void Send(string text, NotificationPosition position, NotificationsType type)
    {
        AddNotification(text, position, type);
        Notification notification = Notifications[Notifications.Count - 1];

        ((ILogger)this).TryRegisterLogger();
        Logger?.Log(ObbeRelLogger.LogType.Log, "Notification", this, text);

        TextMeshProUGUI label = null;
        Transform parent = position == NotificationPosition.Middle ? _centerNotificationsParent : _sideNotificationsParent;
        if (_notificationPrefab != null && parent != null)
        {
            label = Instantiate(_notificationPrefab, parent);
            label.text = text;
        }

        StartCoroutine(RemoveAfterDisplayTime(notification, label));
    }

    private IEnumerator RemoveAfterDisplayTime(Notification notification, TextMeshProUGUI label)
    {
        yield return new WaitForSeconds(_displayTime);

        RemoveNotification(notification);
        if (label != null)
            Destroy(label.gameObject);
    }

    private static NotificationsType ToNotificationsType(NotificationType notificationType)
    {
        return notificationType == NotificationType.Warning ? NotificationsType.Negative : NotificationsType.Neutral;
    }
}
