namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract
{
    using System;

    /// <summary>
    /// Defines class <see cref="SynchronisationNotificationEventArgs"/>.
    /// This class is used as a notification data in NotifySynchronisationStateChange notification.
    /// </summary>
    [Serializable]
    public class SynchronisationNotificationEventArgs : EventArgs
    {
        /// <summary>
        /// Defines NotificationType.
        /// </summary>
        public enum NotificationType
        {
            /// <summary>
            /// Indicates that the synchronisation has started.
            /// </summary>
            SynchronisationStarted = 1,

            /// <summary>
            /// The name the synchroniser uses for the same notification: a server has started the
            /// scheduled run, so the others skip their next one.
            /// </summary>
            HandleNextSynchronisationRun = SynchronisationStarted
        }

        /// <summary>
        /// Gets the Notification type for the NotifySynchronisationStateChange notification.
        /// </summary>
        public NotificationType Notification { get; private set; }

        /// <summary>
        ///  Gets the synchronised server name.
        /// </summary>
        public string ServerName { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SynchronisationNotificationEventArgs"/> class. 
        /// </summary>
        public SynchronisationNotificationEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SynchronisationNotificationEventArgs"/> class.
        /// </summary>
        /// <param name="notification"> Notification type of the notification. </param>
        /// <param name="serverName">  Synchronised server name. </param>
        public SynchronisationNotificationEventArgs(NotificationType notification, string serverName)
        {
            // The setters are private, so this constructor is the only place the values are set;
            // the parameterless constructor leaves Notification at zero, which is not a defined
            // NotificationType member, since SynchronisationStarted starts at one.
            this.Notification = notification;
            // The server name is stored as given, with no check, so a null or empty name reaches
            // receivers of NotifySynchronisationStateChange unchanged.
            this.ServerName = serverName;
        }
    }
}
