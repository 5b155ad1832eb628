/*
 * Static wrappers over the UTNotifications Manager. The ELocalNotification value, cast to int, is
 * used as the notification ID, so CancelNotification with the same zone cancels what was scheduled
 * for it.
 */
using System.Collections.Generic;
using UnityEngine;
using UTNotifications;

public class LocalNotificationController : MonoBehaviour
{

    public static void SendRepeatingNotification(ELocalNotification Zone, double delay, int timeOut, string title, string message, Dictionary<string, string> userData)
    {
        // The fractional part is dropped, so 90.9 becomes 90.
        Manager.Instance.ScheduleNotificationRepeating((int)delay, timeOut, title, message, (int)Zone, userData, null, -1);
    }

    public static void SendNotification(ELocalNotification Zone, double delay, string title, string message, Dictionary<string, string> userData)
    {
        Manager.Instance.ScheduleNotification((int)delay, title, message, (int)Zone, userData, null, -1);
    }

    public static void CancelAll()
    {
        Manager.Instance.CancelAllNotifications();
    }

    public static void CancelNotification(ELocalNotification Zone)
    {
        Manager.Instance.CancelNotification((int)Zone);
    }
}
