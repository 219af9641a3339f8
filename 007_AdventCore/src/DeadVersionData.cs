/*
 * Lists the game and launcher version strings marked dead on each platform, plus a download link;
 * all default to empty values rather than null.
 */
using UnityEngine;

namespace Advent.Core
{
    [System.Serializable]
    public class DeadVersionData
    {
        public string[] windowsGameDeadVersions = new string[0];
        public string[] windowsLauncherDeadVersions = new string[0];
        public string[] macGameDeadVersions = new string[0];
        public string[] macLauncherDeadVersions = new string[0];
        public string downloadLink = "";
    }
}
