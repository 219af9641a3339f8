using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace StorageInterface
{
    /// <summary>
    /// Key/value storage at a named location: "PlayerPrefs" keeps the value as a JSON string in
    /// PlayerPrefs, "Disk" keeps it as a JSON file named after the key in persistentDataPath/Storage.
    /// </summary>
    public static class Storage
    {
        public const string PlayerPrefsLocation = "PlayerPrefs";
        public const string DiskLocation = "Disk";

        /// <summary>
        /// The stored dictionary, or defaultValue when the key is missing or unreadable.
        /// </summary>
        public static Dictionary<string, string> GetStringStringDictionary(string key, string location, Dictionary<string, string> defaultValue = null)
        {
            string json = Read(key, location);
            if (string.IsNullOrEmpty(json))
            {
                return defaultValue;
            }

            try
            {
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(json) ?? defaultValue;
            }
            catch (JsonException)
            {
                Debug.LogWarning("Storage: unreadable value for " + key + " at " + location);
                return defaultValue;
            }
        }

        public static void SetStringStringDictionary(string key, Dictionary<string, string> value, string location)
        {
            Write(key, JsonConvert.SerializeObject(value), location);
        }

        static string FilePath(string key)
        {
            return Path.Combine(Application.persistentDataPath, "Storage", key + ".json");
        }

        static string Read(string key, string location)
        {
            if (location == DiskLocation)
            {
                return File.Exists(FilePath(key)) ? File.ReadAllText(FilePath(key)) : null;
            }

            return PlayerPrefs.GetString(key, null);
        }

        static void Write(string key, string json, string location)
        {
            if (location == DiskLocation)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath(key)));
                File.WriteAllText(FilePath(key), json);
                return;
            }

            PlayerPrefs.SetString(key, json);
            PlayerPrefs.Save();
        }
    }
}
