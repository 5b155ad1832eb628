// Stand-in for the OneSignal push SDK: with no push server, the folder "PushInbox" under
// persistentDataPath is the inbox; each push there is a JSON file {"body", "additionalData", "actionID"}.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class OneSignal
{
    public enum LOG_LEVEL { NONE, FATAL, ERROR, WARN, INFO, DEBUG, VERBOSE }
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    // The stand-in logs nothing of its own, so the levels are not kept.
    public static void SetLogLevel(LOG_LEVEL logLevel, LOG_LEVEL visualLevel) { }

    /// <summary>
    /// The app id and project number are ignored here, while the SDK uses them to register the
    /// device for pushes.
    /// </summary>
    public static UnityBuilder StartInit(string appId, string googleProjectNumber) { return new UnityBuilder(); }

    public class UnityBuilder
    {
        NotificationReceived m_Received;
        NotificationOpened m_Opened;
        OSInFocusDisplayOption m_Display = OSInFocusDisplayOption.InAppAlert;

        public UnityBuilder HandleNotificationReceived(NotificationReceived handler) { m_Received = handler; return this; }
        public UnityBuilder HandleNotificationOpened(NotificationOpened handler) { m_Opened = handler; return this; }
        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display) { m_Display = display; return this; }

        public void EndInit()
        {
            string inbox = Path.Combine(Application.persistentDataPath, "PushInbox");
            if (!Directory.Exists(inbox))
                return;
            string[] files = Directory.GetFiles(inbox, "*.json");
            System.Array.Sort(files, System.StringComparer.Ordinal);
            foreach (string file in files)
            {
                OSNotification n = new OSNotification { displayType = m_Display, payload = new OSNotificationPayload() };
                string actionID = null;
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    JsonElement root = doc.RootElement, e;
                    if (root.TryGetProperty("body", out e))
                        n.payload.body = e.GetString();
                    if (root.TryGetProperty("actionID", out e))
                        actionID = e.GetString();
                    if (root.TryGetProperty("additionalData", out e) && e.ValueKind == JsonValueKind.Object)
                    {
                        n.payload.additionalData = new Dictionary<string, object>();
                        foreach (JsonProperty p in e.EnumerateObject())
                            n.payload.additionalData[p.Name] = Plain(p.Value);
                    }
                }
                File.Delete(file);
                // Each inbox file reaches both handlers, received and then opened, while the SDK
                // calls the opened handler only when the user opens the notification.
                if (m_Received != null)
                    m_Received(n);
                if (m_Opened != null)
                    m_Opened(new OSNotificationOpenedResult { notification = n, action = new OSNotificationAction { actionID = actionID, type = actionID != null ? OSNotificationAction.ActionType.ActionTaken : OSNotificationAction.ActionType.Opened } });
            }
        }

        static object Plain(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String: return e.GetString();
                // Every number becomes a double and a nested object or array its raw JSON text,
                // whereas MiniJSON gives long for whole numbers and dictionaries or lists for
                // nesting.
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Null: return null;
                default: return e.GetRawText();
            }
        }
    }
}

public class OSNotification
{
    public OneSignal.OSInFocusDisplayOption displayType;
    public OSNotificationPayload payload;
}

public class OSNotificationPayload
{
    public string body;
    public Dictionary<string, object> additionalData;
}

public class OSNotificationAction
{
    public enum ActionType { Opened, ActionTaken }

    public string actionID;
    public ActionType type;
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
    public OSNotificationAction action;
}

namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj) { return JsonSerializer.Serialize(obj); }
    }
}
