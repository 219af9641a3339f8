// Stand-in for StandaloneFileBrowser (SFB): the save dialog answers at once as a user accepting the default path
// (the default folder, created if missing, and the default name) and records what it was asked.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        /// <summary>Stand-in only: the paths the save dialogs returned since the last reset.</summary>
        public static readonly List<string> SavedPaths = new List<string>();
        static StandaloneFileBrowser() { StandIn.OnReset += () => SavedPaths.Clear(); }

        public static void SaveFilePanelAsync(string title, string directory, string defaultName, string extension, Action<string> cb)
        {
            if (string.IsNullOrEmpty(directory)) directory = Application.persistentDataPath;
            Directory.CreateDirectory(directory);
            var path = Path.Combine(directory, string.IsNullOrEmpty(extension) ? defaultName : defaultName + "." + extension);
            SavedPaths.Add(path);
            cb?.Invoke(path);
        }
    }
}
