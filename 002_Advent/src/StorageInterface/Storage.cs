using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace StorageInterface
{
    /// <summary>
    /// Small key-value store over two locations: PlayerPrefs, or a JSON file per key under
    /// Application.persistentDataPath ("Disk"). Locations are named by LocationEventData or by its
    /// name as a string.
    /// </summary>
    public static class Storage
    {
        const string DISK_FOLDER = "Storage";

        public static Dictionary<string, string> GetStringStringDictionary(string key, string location, Dictionary<string, string> defaultValue = null)
        {
            string json = Read(key, Parse(location));
            // A missing key gives defaultValue. A stored JSON "null" gives null, not the default.
            return json == null ? defaultValue : JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
        }

        public static void SetStringStringDictionary(string key, Dictionary<string, string> value, string location)
        {
            Write(key, JsonConvert.SerializeObject(value), Parse(location));
        }

        public static bool GetBool(string key, LocationEventData location, bool defaultValue)
        {
            string value = Read(key, location);
            // Only "1" reads as true. Any other stored text reads as false, not as the default.
            return value == null ? defaultValue : value == "1";
        }

        /// <summary>
        /// Writes to each location in order; an empty array writes nothing.
        /// </summary>
        public static void SetBool(string key, bool value, LocationEventData[] locations)
        {
            foreach (var location in locations)
            {
                Write(key, value ? "1" : "0", location);
            }
        }

        public static void DeleteKey(string location, string key)
        {
            // Every location other than PlayerPrefs is treated as disk. Deleting a key that is not
            // on disk does nothing.
            if (Parse(location) == LocationEventData.PlayerPrefs)
            {
                PlayerPrefs.DeleteKey(key);
            }
            else if (File.Exists(DiskPath(key)))
            {
                File.Delete(DiskPath(key));
            }
        }

        static LocationEventData Parse(string location)
        {
            // Case-insensitive, so "playerprefs" works. An unknown name throws ArgumentException.
            return (LocationEventData)Enum.Parse(typeof(LocationEventData), location, true);
        }

        static string DiskPath(string key)
        {
            // The key is the file name. A key containing '/' puts the file in a subfolder, which
            // Write creates.
            return Path.Combine(Application.persistentDataPath, DISK_FOLDER, key + ".json");
        }

        /// <summary>The stored text, or null when the key was never written.</summary>
        static string Read(string key, LocationEventData location)
        {
            if (location == LocationEventData.PlayerPrefs)
            {
                return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
            }
            return File.Exists(DiskPath(key)) ? File.ReadAllText(DiskPath(key)) : null;
        }

        static void Write(string key, string value, LocationEventData location)
        {
            if (location == LocationEventData.PlayerPrefs)
            {
                PlayerPrefs.SetString(key, value);
                // Save writes to storage at once rather than waiting for the app to quit.
                PlayerPrefs.Save();
                return;
            }
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(DiskPath(key)));
            File.WriteAllText(DiskPath(key), value);
        }
    }
}
