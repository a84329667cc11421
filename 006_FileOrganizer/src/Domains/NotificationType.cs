using System;

namespace FileOrganizer.Domains
{
    /// <summary>
    /// Notification type constraint
    /// </summary>
    [Flags]
    public enum NotificationType
    {
        /// <summary>
        /// Email and SMS combine, so 3 means both channels.
        /// </summary>
        None = 0,
        Email = 1,
        SMS = 2
    }
}
