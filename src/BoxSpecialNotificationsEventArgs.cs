using System;

namespace LorneDex
{
    /// <summary>
    /// Box Special Notifications
    /// </summary>
    public class BoxSpecialNotificationsEventArgs : EventArgs
    {
        /// <summary>
        /// Special Notification Type
        /// </summary>
        public BoxSpecialNotifications enBoxSpecialNotifications { get; set; }

        /// <summary>
        /// Message
        /// </summary>
        public string sMessage { get; set; }
    }
}
