/*
 * Defines two serializable settings groups: the status texts for an update process, and the URLs,
 * executable names and target OS that updateOperatorSettings copies onto an UpdateOperator.
 */
using UnityEngine;

namespace Advent.Core
{

    [System.Serializable]
    public class UpdateOperatorDisplayStatusMessages
    {
        public string downloadingFileList = "Downloading file list...";
        public string detectedChecksumCancel = "Override detected. Validating files...";
        public string checkingForOutdatedFiles = "Checking for outdated files...";
        /// <summary>
        /// A composite format string with two integer slots; formatted with 3 and 10, it reads as
        /// downloading file 3 of 10.
        /// </summary>
        public string downloadingFileXOfTotal = "Downloading file {0:D} of {1:D}...";
        public string updateDownloaded = "Update downloaded successfully!";
        public string gameUpToDate = "Everything is up to date!";
        public string errorDetectedDuringUpdate = "Error detected. Update cancelled.";
        public string gameIsDeadReinstallPrompt =
            "To get further updates, please re-install the application using the new installer that is found on vendor-site.example";
    }

    [System.Serializable]
    public class UpdateOperatorSettings
    {
        public string serverFileListURL = "";

        [Tooltip("Full application name for your Game including the .exe i.e. Game.exe. For Mac, use the app's name without the .app extension.")]
        public string gameFullExe = "";

        [Tooltip(
            "Full relative path to the patcher.exe.  Should be example PatcherFolder/Patcher.exe if on Unity 2017+, otherwise just Patcher.exe")]
        public string patcherFullExe = "";

        [Tooltip("Full URL for the dead.json for this platform build")]
        public string serverDeadVersionListURL = "";

        public UpdateOperator.OperatingSystem buildOperatingSystem;

        /// <summary>
        /// Assigns the five matching fields on the given operator from this object, so later edits
        /// here do not reach an operator that was already updated.
        /// </summary>
        public void updateOperatorSettings(UpdateOperator updateOperator)
        {
            updateOperator.serverFileListURL = serverFileListURL;
            updateOperator.gameFullExe = gameFullExe;
            updateOperator.patcherFullExe = patcherFullExe;
            updateOperator.buildOperatingSystem = buildOperatingSystem;
            updateOperator.serverDeadVersionListURL = serverDeadVersionListURL;
        }
    }
}
