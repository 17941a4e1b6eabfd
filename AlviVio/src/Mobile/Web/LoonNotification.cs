/*
 * Notification envelope with a type string and an ID, whose content is any subclass of the
 * abstract LoonNotificationContent.
 */
namespace AlviVio.Mobile.Web
{
    public class LoonNotification
    {
        public string NotificationType, NotificationID;
        public LoonNotificationContent content;

        public LoonNotification() {}
    }

    public abstract class LoonNotificationContent
    {
        protected LoonNotificationContent() {}
    }
}
