/*
 * Keeps a public list of notifications and raises OnNewNotification after each one is added;
 * removal is by reference and raises no event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationsManager : MonoBehaviour, IManager
{
    public List<Notification> Notifications = new();
    
    public event Action<Notification> OnNewNotification;

    /// <summary>
    /// The event fires after the list already holds the new notification.
    /// </summary>
    public void AddNotification(string title, NotificationPosition position, NotificationsType type)
    {
        Notification notification = new(title, position, type);
        Notifications.Add(notification);
        
        OnNewNotification?.Invoke(notification);
    }
    
    public void RemoveNotification(Notification notification)
    {
        Notifications.Remove(notification);
    }

    public void CustomReset()
    {
        Notifications.Clear();
        // Clearing the event drops every subscriber, so listeners must subscribe again after a
        // reset.
        OnNewNotification = null;
    }
}

public class Notification 
{
    public string Title;
    public NotificationPosition Position;
    public NotificationsType Type;
    
    public Notification(string title, NotificationPosition position, NotificationsType type)
    {
        Title = title;
        Position = position;
        Type = type;
    }
}
