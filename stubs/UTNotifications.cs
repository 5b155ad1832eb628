// Stand-in for the UTNotifications local notifications plugin: the device's schedule is a file under
// persistentDataPath, and notifications that came due are delivered when the app initializes.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace UTNotifications
{
    public class ReceivedNotification
    {
        public string title;
        public string text;
        public int id;
        public IDictionary<string, string> userData;
    }

    public class Manager : MonoBehaviour
    {
        // One line a notification in Notifications.txt, tab separated, text fields escaped:
        // id, due time (UTC ticks), repeat interval (seconds, 0 = once), title, text, key=value...
        class Entry
        {
            internal int m_Id;
            internal long m_Due;
            internal int m_Interval;
            internal string m_Title;
            internal string m_Text;
            internal Dictionary<string, string> m_Data = new Dictionary<string, string>();
        }

        static Manager s_Instance;

        public event Action<IList<ReceivedNotification>> OnNotificationsReceived;

        static Manager()
        {
            Host.OnReset += () => s_Instance = null;
        }

        public static Manager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    GameObject go = new GameObject("UTNotificationsManager");
                    DontDestroyOnLoad(go);
                    s_Instance = go.AddComponent<Manager>();
                }
                return s_Instance;
            }
        }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "Notifications.txt"); } }

        static List<Entry> Load()
        {
            List<Entry> list = new List<Entry>();
            if (!File.Exists(FilePath))
                return list;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] f = line.Split('\t');
                if (f.Length < 5)
                    continue;
                Entry e = new Entry { m_Id = int.Parse(f[0]), m_Due = long.Parse(f[1]), m_Interval = int.Parse(f[2]), m_Title = Uri.UnescapeDataString(f[3]), m_Text = Uri.UnescapeDataString(f[4]) };
                for (int i = 5; i < f.Length; i++)
                {
                    string[] kv = f[i].Split('=');
                    e.m_Data[Uri.UnescapeDataString(kv[0])] = Uri.UnescapeDataString(kv[1]);
                }
                list.Add(e);
            }
            return list;
        }

        static void Store(List<Entry> list)
        {
            List<string> lines = new List<string>();
            foreach (Entry e in list)
            {
                string line = e.m_Id + "\t" + e.m_Due + "\t" + e.m_Interval + "\t" + Uri.EscapeDataString(e.m_Title ?? "") + "\t" + Uri.EscapeDataString(e.m_Text ?? "");
                foreach (KeyValuePair<string, string> kv in e.m_Data)
                    line += "\t" + Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? "");
                lines.Add(line);
            }
            File.WriteAllLines(FilePath, lines);
        }

        /// <summary>
        /// The three arguments go unused, though in the plugin willHandleReceivedNotifications
        /// decides whether OnNotificationsReceived is raised. The event fires inside this call, so
        /// only handlers added before it hear it.
        /// </summary>
        public void Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
        {
            // As a device does when the app opens: hand over what came due, move repeating ones on.
            long now = DateTime.UtcNow.Ticks;
            List<Entry> list = Load();
            List<Entry> due = list.FindAll(e => e.m_Due <= now);
            if (due.Count == 0)
                return;
            due.Sort((a, b) => a.m_Due.CompareTo(b.m_Due));
            List<ReceivedNotification> received = new List<ReceivedNotification>();
            foreach (Entry e in due)
            {
                received.Add(new ReceivedNotification { title = e.m_Title, text = e.m_Text, id = e.m_Id, userData = e.m_Data });
                long step = e.m_Interval * TimeSpan.TicksPerSecond;
                if (step > 0)
                    e.m_Due += ((now - e.m_Due) / step + 1) * step;
                else
                    list.Remove(e);
            }
            Store(list);
            OnNotificationsReceived?.Invoke(received);
        }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData, string notificationProfile, int badgeNumber)
        {
            ScheduleNotificationRepeating(triggerInSeconds, 0, title, text, id, userData, notificationProfile, badgeNumber);
        }

        /// <summary>
        /// notificationProfile and badgeNumber are not stored, while the plugin applies them when
        /// it shows the notification.
        /// </summary>
        public void ScheduleNotificationRepeating(int firstTriggerInSeconds, int intervalSeconds, string title, string text, int id, IDictionary<string, string> userData, string notificationProfile, int badgeNumber)
        {
            List<Entry> list = Load();
            list.RemoveAll(e => e.m_Id == id);
            Entry n = new Entry { m_Id = id, m_Due = DateTime.UtcNow.Ticks + firstTriggerInSeconds * TimeSpan.TicksPerSecond, m_Interval = intervalSeconds, m_Title = title, m_Text = text };
            if (userData != null)
                n.m_Data = new Dictionary<string, string>(userData);
            list.Add(n);
            Store(list);
            Debug.Log("UTNotifications: scheduled " + id + " \"" + title + "\" \"" + text + "\" in " + firstTriggerInSeconds + "s" + (intervalSeconds > 0 ? ", every " + intervalSeconds + "s" : ""));
        }

        public void CancelNotification(int id)
        {
            List<Entry> list = Load();
            list.RemoveAll(e => e.m_Id == id);
            Store(list);
        }

        public void CancelAllNotifications()
        {
            Store(new List<Entry>());
        }
    }
}
