// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat): an int kept xored in memory with a check
// value, prefs kept obscured with a hash, and the detector told when either was changed behind its back.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using CodeStage.AntiCheat.Detectors;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        int m_Key;
        int m_Hidden;
        int m_Check;

        ObscuredInt(int value)
        {
            m_Key = System.Random.Shared.Next();
            m_Hidden = value ^ m_Key;
            m_Check = Check(value, m_Key);
        }

        // Zero for the default struct, so an unset ObscuredInt reads 0 untouched.
        static int Check(int value, int key) { return unchecked(value * -1640531535) ^ key; }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }

        public static implicit operator int(ObscuredInt o)
        {
            int value = o.m_Hidden ^ o.m_Key;
            if (Check(value, o.m_Key) != o.m_Check)
                ObscuredCheatingDetector.Detected();
            return value;
        }

        public override string ToString() { return ((int)this).ToString(); }
    }

    // Values live in PlayerPrefs under the same key as "base64 of the xored text:hash".
    public static class ObscuredPrefs
    {
        const string k_Secret = "TelsaVel";
        public static Action onAlterationDetected;

        static ObscuredPrefs()
        {
            Host.OnReset += () => onAlterationDetected = null;
        }

        public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            string s = Read(key);
            return s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, Convert.ToBase64String(Xor(key, Encoding.UTF8.GetBytes(value))) + ":" + Hash(key, value));
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Read(key) ?? defaultValue;
        }

        public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }

        public static void Save() { PlayerPrefs.Save(); }

        static string Read(string key)
        {
            if (!PlayerPrefs.HasKey(key))
                return null;
            string[] parts = PlayerPrefs.GetString(key).Split(':');
            try
            {
                string value = Encoding.UTF8.GetString(Xor(key, Convert.FromBase64String(parts[0])));
                if (parts.Length == 2 && parts[1] == Hash(key, value))
                    return value;
            }
            catch (FormatException)
            {
            }
            onAlterationDetected?.Invoke();
            return null;
        }

        static byte[] Xor(string key, byte[] bytes)
        {
            string pad = k_Secret + key;
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] ^= (byte)pad[i % pad.Length];
            return bytes;
        }

        static string Hash(string key, string value)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(k_Secret + key + "\n" + value)), 0, 8);
        }
    }
}

namespace CodeStage.AntiCheat.Detectors
{
    /// <summary>
    /// A static class in this stub; in the toolkit the detector is a component on a game object,
    /// which StartDetection creates when none exists.
    /// </summary>
    public static class ObscuredCheatingDetector
    {
        static Action s_Callback;

        static ObscuredCheatingDetector()
        {
            Host.OnReset += () => s_Callback = null;
        }

        public static void StartDetection(Action callback) { s_Callback = callback; }

        internal static void Detected() { s_Callback?.Invoke(); }
    }
}
