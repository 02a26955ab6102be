using System;

/// <summary>
/// Provides information related to end user notifications
/// </summary>
public class NotificationEventArgs : EventArgs
{
    /// <summary>
    /// Title of the notification
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// Message text of the notification
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// Id of the notification, if any.
    /// </summary>
    public string Tag { get; set; }
}
