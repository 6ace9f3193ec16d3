// Stand-in for Unity's Application, PlayerPrefs, SystemInfo, Input, Handheld and Debug: only the
// members the game's scripts call. PlayerPrefs are kept in a file under persistentDataPath, so a
// second start sees them.
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; }
        public static string loadedLevelName { get; internal set; }
        public static RuntimePlatform platform { get; set; }

        // There is no browser: the address is logged.
        public static void OpenURL(string a_url)
        {
            Debug.Log("OpenURL: " + a_url);
        }

        public static void Quit()
        {
            Engine.s_quit = true;
        }

        // The level loads at the end of the frame.
        public static void LoadLevel(string a_name)
        {
            Engine.s_levelToLoad = a_name;
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_values = new Dictionary<string, object>();

        private static string FilePath
        {
            get { return Application.persistentDataPath + "/PlayerPrefs.json"; }
        }

        internal static void Load()
        {
            s_values = new Dictionary<string, object>();
            if (File.Exists(FilePath))
            {
                foreach (KeyValuePair<string, JsonElement> pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                {
                    s_values[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number ? pair.Value.GetInt32() : pair.Value.GetString();
                }
            }
        }

        /// <summary>
        /// Each SetInt, SetString, DeleteKey and DeleteAll writes the file at once, while Unity
        /// writes preferences to disk only on quit or on PlayerPrefs.Save.
        /// </summary>
        private static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s_values));
        }

        public static int GetInt(string a_key, int a_default = 0)
        {
            object value;
            return s_values.TryGetValue(a_key, out value) && value is int ? (int)value : a_default;
        }

        public static string GetString(string a_key, string a_default = "")
        {
            object value;
            return s_values.TryGetValue(a_key, out value) && value is string ? (string)value : a_default;
        }

        public static void SetInt(string a_key, int a_value)
        {
            s_values[a_key] = a_value;
            Save();
        }

        public static void SetString(string a_key, string a_value)
        {
            s_values[a_key] = a_value;
            Save();
        }

        public static bool HasKey(string a_key)
        {
            return s_values.ContainsKey(a_key);
        }

        public static void DeleteKey(string a_key)
        {
            s_values.Remove(a_key);
            Save();
        }

        public static void DeleteAll()
        {
            s_values.Clear();
            Save();
        }
    }

    public static class SystemInfo
    {
        // One device per data folder.
        public static string deviceUniqueIdentifier
        {
            get { return System.Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Application.persistentDataPath))).ToLowerInvariant(); }
        }
    }

    public static class Input
    {
        public static bool GetKeyUp(KeyCode a_key)
        {
            // Only one key can come up per frame here, the one given to Engine.KeyUp, whereas
            // Unity reports every key released in that frame.
            return a_key == Engine.s_keyUp;
        }
    }

    public static class Handheld
    {
        // No shader cache without a renderer.
        public static void ClearShaderCache()
        {
        }
    }

    public static class Debug
    {
        public static void Log(object a_message)
        {
            // A null message prints an empty line here, where Unity logs "Null".
            System.Console.WriteLine(a_message);
        }
    }
}
