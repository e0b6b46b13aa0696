/*
 * Notification record that sorts by fire date; comparing it with anything that is not a
 * LocalNotificationModel, null included, reports the two as equal.
 */
using System;
using System.Collections;

public class LocalNotificationModel : IComparable 
{
    public LocalNotificationType type		= LocalNotificationType.None;
    public DateTime fireDate				= new DateTime();
    public string message					= null;
    public IDictionary userInfo				= null;

    public int CompareTo(object obj) {
        int result = 0;
        LocalNotificationModel other = obj as LocalNotificationModel;

        if (other != null)
        {
            result = fireDate.CompareTo(other.fireDate);
        }

        return result;
    }
}
