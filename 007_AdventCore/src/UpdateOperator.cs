/*
 * Checks an installed application against a server file list and stages changed files for an
 * external patcher process. Start applies platform settings and an optional local config file,
 * then runs CheckFiles on a worker thread. That thread downloads the list and compares its MD5
 * with a stored checksum. It then hashes local files, marks missing, outdated and unlisted files,
 * and downloads replacements into a temporary cache folder. The worker and Unity's main thread
 * share plain fields: the worker writes status text, flags and queued events, and Update reads
 * them each frame to refresh the UI, dispatch events, load the next scene or show the restart
 * popup. When a patch is ready, StartPatcherAndClose launches the platform patcher with the
 * process ID, folders and checksum, then quits.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Process = System.Diagnostics.Process;
using Random = UnityEngine.Random;

// ReSharper disable CommentTypo
// ReSharper disable InconsistentNaming

namespace Advent.Core
{
    public class UpdateOperator : MonoBehaviour
    {
        /// <summary>
        /// Event names are dispatched through EventManager from eventQueue in Update. The download
        /// event carries FileDownloadedEventData built from the 1-based file index and the total
        /// count. The ready event carries an empty object and is queued when the restart popup
        /// opens.
        /// </summary>
        public static string FILE_DOWNLOADED_EVENT = "UpdaterFileDownload";
        public static string UPDATE_READY_EVENT = "UpdaterReady";
        #region Inspector Stuffs

        /// <summary>
        /// When this is blank the dead-version check is skipped. It can be set by the platform
        /// settings or by the deadVersionListURL key of the external config file.
        /// </summary>
        [HideInInspector] public string serverDeadVersionListURL = "";
        /// <summary>
        /// Filled from Application.version in CacheRequiredFields and compared as an exact string
        /// against the dead-version entries.
        /// </summary>
        string appVersion = "";

        /// <summary>
        /// Only one settings object is applied in Start: the Mac one on macOS, and the Windows one
        /// on every other OS family, Linux included.
        /// </summary>
        [Header("Windows Settings")] public UpdateOperatorSettings windowsUpdateOperatorSettings;
        /// <summary>
        /// Its text is written verbatim to the patcher path inside the temporary cache just before
        /// the Windows patcher is launched.
        /// </summary>
        public TextAsset windowsBatchFileText;

        [Header("Mac Settings")] public UpdateOperatorSettings macUpdateOperatorSettings;
        /// <summary>
        /// Application.dataPath with forward slashes; on Mac the local checksum file is kept here
        /// instead of in the root directory.
        /// </summary>
        string dataPath;

        /// <summary>
        /// The config file is looked up in the process's current directory, not in the data path.
        /// </summary>
        [Header("Dev Settings")] public bool allowExternalConfigFile = true;
        public string externalConfigFileName = "pconfig.txt";
        /// <summary>
        /// When false, AllowedToUpdate fails and Start goes straight to the post-update scene.
        /// </summary>
        public bool checkForUpdates = true;
        [Header("Display Messages and Text")] public string appNameInErrorMessages = "Example App";

        /// <summary>
        /// Must be non-empty: GoToPostUpdateScene throws ArgumentNullException without it.
        /// </summary>
        [Space] public string nextSceneAfterUpdate = "";

        public UpdateOperatorDisplayStatusMessages statusMessages;

        /// <summary>
        /// Set by CreateTempDownloadFolder to the UpdateDownloads folder under the temporary cache.
        /// Downloads are written here and the Mac patcher receives this path.
        /// </summary>
        [HideInInspector] public string tempDownloadFolder = "";
        const string TEMPORARY_DOWNLOAD_FOLDER = "UpdateDownloads";
        string temporaryCachePath;

        /// <summary>
        /// Seconds allowed without progress. The timer is reset on every progress event, so this
        /// limits a stall, not the total download time.
        /// </summary>
        public float downloadTimeOutTime = 5;
        /// <summary>
        /// Counted down in Update only while the web client is busy, and reset at the start of each
        /// download.
        /// </summary>
        float downloadTimeOutTimer = 999;
        /// <summary>
        /// Written on the main thread when a timeout is detected and by the completion handler. It
        /// is read by the worker after its wait returns.
        /// </summary>
        WebClientDownloadErrorCode downloadError = WebClientDownloadErrorCode.OK;
        /// <summary>
        /// Non-null only while a download runs, so Update can cancel it. It is cleared on timeout
        /// and on completion.
        /// </summary>
        WebClient downloadWebClient;

        /// <summary>
        /// Counts consecutive hash mismatches for the current file. It is reset to 0 after a
        /// verified download or when the limit is hit.
        /// </summary>
        int downloadFailures = 0;
        /// <summary>
        /// With a limit of 3, the first and second mismatches each trigger a fresh download. The
        /// third deletes the cached file and throws, so a file is fetched at most three times.
        /// </summary>
        const int DOWNLOAD_FAILURE_LIMIT = 3;

        /// <summary>
        /// Set when a listed file is missing or has a different MD5, or when an installed file is
        /// not in the list.
        /// </summary>
        bool gameNeedsToUpdate;

        /// <summary>
        /// Required for updating. The download base URL is this value with the text fileList.txt
        /// removed.
        /// </summary>
        [HideInInspector] public string serverFileListURL = "";

        /// <summary>
        /// Relative to the root directory. On Mac it also names the app bundle whose contents are
        /// scanned for unlisted files.
        /// </summary>
        [Tooltip("Full application name for your Game including the .exe i.e. Game.exe")]
        [HideInInspector] public string gameFullExe = "";
        /// <summary>
        /// Relative to the root directory. On Mac, GetPatcherExecutableFilePathForMac replaces it
        /// with the binary inside the .app bundle.
        /// </summary>
        [Tooltip("Full relative path to the patcher.exe.  Should be example PatcherFolder/Patcher.exe if on " +
                 "Unity 2017+, otherwise just Patcher.exe")]
        [HideInInspector] public string patcherFullExe = "";
        /// <summary>
        /// The current directory with forward slashes; every relative path in the file list is
        /// resolved against it.
        /// </summary>
        string rootDirectory = "";
        public TextMeshProUGUI updateStatusText;
        /// <summary>
        /// Written by the worker through DisplayStatusText and copied into updateStatusText on
        /// every frame.
        /// </summary>
        string currentStatusMessage = "Downloading file list...";

        /// <summary>
        /// Set from the worker's result. Update consumes it once, loading the next scene and
        /// clearing it.
        /// </summary>
        bool upToDate;

        /// <summary>
        /// Maps each relative path to its expected MD5 from the server. A path listed twice makes
        /// Dictionary.Add throw, which ends the check in the generic exception handler.
        /// </summary>
        Dictionary<string, string> filesToUpdate = new Dictionary<string, string>();

        /// <summary>
        /// Set by RequestPatcher. Update turns it into a single restart popup, and while it is set
        /// upToDate cannot load the next scene.
        /// </summary>
        bool needsToCloseAndOpenLauncher;

        /// <summary>
        /// Sampled on the main thread each frame, because Unity's Input API is read there. The
        /// worker only reads this flag.
        /// </summary>
        bool cancelChecksumCheck;

        /// <summary>
        /// Chosen by the applied settings. It decides the checksum location, the root that is
        /// scanned for deletions, and how the patcher is launched.
        /// </summary>
        [HideInInspector] public OperatingSystem buildOperatingSystem;

        /// <summary>
        /// Linux has no branch of its own below: it follows the non-Mac paths except in
        /// StartPatcherAndClose, which launches nothing for it.
        /// </summary>
        public enum OperatingSystem {
            Windows,
            Mac,
            Linux
        }

        [HideInInspector] public bool showDebugText;
        [HideInInspector] public Text debugText;
        /// <summary>
        /// Accumulated by AddMessage from either thread and copied to debugText every frame when
        /// showDebugText is on.
        /// </summary>
        [HideInInspector] string debugTextValue = "";
        [HideInInspector] public ScrollRect debugScrollRect;

        /// <summary>
        /// Absolute forward-slash paths. They are written to the deletion list with f: and d:
        /// prefixes; directories are kept in deepest-first order.
        /// </summary>
        List<string> filesMarkedForDeletion = new List<string>();
        List<string> directoriesMarkedForDeletion = new List<string>();

        #endregion
        #region Main Updater Methods
        const string CHECKSUM_FILENAME = "filelistChecksum";
        /// <summary>
        /// Lowercase hex MD5 of the downloaded list text. It is saved locally after a successful
        /// check, copied into the temporary cache and passed to the patcher.
        /// </summary>
        string md5FileListTextChecksum;

        /// <summary>
        /// Created only on Mac when the list header's second column starts with v1.0. While it is
        /// null, no permissions file is written.
        /// </summary>
        StringBuilder permissionsList;
        const string PERMISSIONS_LIST_FILENAME = "permissionsList.txt";
        const string DELETION_LIST_FILENAME = "deletionList.txt";

        Thread updatingThread;
        /// <summary>
        /// Filled by the worker and drained by Update at one event per frame, so a burst of events
        /// reaches listeners over several frames.
        /// </summary>
        Queue<(string eventName, object eventData)> eventQueue = new Queue<(string eventName, object eventData)>();

        /// <summary>
        /// Settings are applied before the config file is read, so config values override the
        /// settings' URLs. Both must run before AllowedToUpdate, which checks the results.
        /// </summary>
        void Start() {
            SetPlatformSpecificUpdateSettings();
            CheckExternalDebugConfigData();

            // If the update is not allowed, the worker thread is never started and the post-update
            // scene loads at once.
            if (AllowedToUpdate()) {
                CacheRequiredFields();
                // Paths must already be cached and normalized here, because the Mac bundle path is
                // built from patcherFullExe.
                GetPatcherExecutableFilePathForMac();
                StartUpdateInNewThread();
            } else {
                GoToPostUpdateScene();
            }

            SetDebugTextVisibility();
        }

        /// <summary>
        /// The ternary selects the settings object, and updateOperatorSettings receives this
        /// component.
        /// </summary>
        void SetPlatformSpecificUpdateSettings() {
            (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX ? macUpdateOperatorSettings : windowsUpdateOperatorSettings).updateOperatorSettings(this);
        }

        /// <summary>
        /// Each non-blank line that does not start with # is read as a key:=value pair. For
        /// example, fileListURL:=x sets serverFileListURL to x. Unknown keys are ignored, and a
        /// later line overrides an earlier one.
        /// </summary>
        void CheckExternalDebugConfigData() {
            if (allowExternalConfigFile) {
                var configFile = Path.Combine(Environment.CurrentDirectory, externalConfigFileName);
                if (File.Exists(configFile)) {
                    var lines = File.ReadAllLines(configFile);

                    foreach (var line in lines)
                        if (!string.IsNullOrWhiteSpace(line) && line != string.Empty &&
                            !line.StartsWith("#", StringComparison.Ordinal)) {
                            // Splitting into at most two parts lets the value itself contain :=.
                            // Because empty entries are removed, a line with an empty value yields
                            // one part and is skipped below.
                            string[] keyValue = line.Split(new string[] {":="}, 2, StringSplitOptions.RemoveEmptyEntries);
                            if (keyValue.Length != 2) continue;
                            var key = keyValue[0].Trim();
                            var value = keyValue[1].Trim();
                            switch (key) {
                                case "fileListURL":
                                    serverFileListURL = value;
                                    break;
                                case "deadVersionListURL":
                                    serverDeadVersionListURL = value;
                                    break;
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Every listed field must be set, and the process name check must pass.
        /// </summary>
        bool AllowedToUpdate() {
            // Process.ToString returns the type name followed by the process name in parentheses,
            // so this excludes a process named Unity.
            var processW = Process.GetCurrentProcess().ToString();
            return
                checkForUpdates &&
                serverFileListURL != "" &&
                gameFullExe != "" &&
                patcherFullExe != "" &&
                processW != "System.Diagnostics.Process (Unity)";
        }

        /// <summary>
        /// Application values are read here on the main thread, so the worker thread only touches
        /// plain strings.
        /// </summary>
        void CacheRequiredFields() {
            temporaryCachePath = Application.temporaryCachePath;
            appVersion = Application.version;
            // Backslashes become forward slashes so these paths compare equal to the normalized
            // list and file-system paths used later.
            dataPath = Application.dataPath.Replace("\\", "/");
            rootDirectory = Environment.CurrentDirectory.Replace("\\", "/");
            gameFullExe = gameFullExe.Replace("\\", "/");
            patcherFullExe = patcherFullExe.Replace("\\", "/");
        }

        /// <summary>
        /// For example, Patcher/Patcher becomes Patcher/Patcher.app/Contents/MacOS/Patcher. If that
        /// binary does not exist, the next scene is loaded.
        /// </summary>
        void GetPatcherExecutableFilePathForMac() {
            if (buildOperatingSystem == OperatingSystem.Mac) {
                var macPath = patcherFullExe + ".app/Contents/MacOS/" + GetMacPatcherExeName();
                if (File.Exists(macPath)) {
                    patcherFullExe = macPath;
                } else {
                    GoToPostUpdateScene();
                }
            }
        }

        /// <summary>
        /// Returns the text after the last slash, or the whole string when there is no slash. For
        /// example, Tools/Patcher gives Patcher.
        /// </summary>
        string GetMacPatcherExeName() {
            if (patcherFullExe.Contains("/")) {
                return patcherFullExe.Substring(
                    patcherFullExe.LastIndexOf("/") + 1,
                    patcherFullExe.Length - patcherFullExe.LastIndexOf("/") - 1);
            }

            return patcherFullExe;
        }

        void StartUpdateInNewThread() {
            ThreadStart threadStart = delegate { CheckForUpdates(); };
            updatingThread = new Thread(threadStart);
            updatingThread.Start();
        }

        /// <summary>
        /// The debug panel is shown or hidden by scaling it to one or zero, so it stays active
        /// either way.
        /// </summary>
        void SetDebugTextVisibility() {
            if (showDebugText && debugText && debugScrollRect)
                debugScrollRect.transform.localScale = Vector3.one;
            else if (debugScrollRect) debugScrollRect.transform.localScale = Vector3.zero;
        }

        void Update() {
            // Holding either Control key during the checksum pause forces a full file check.
            cancelChecksumCheck = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            DetectConnectionLostDuringUpdate();
            updateStatusText.text = currentStatusMessage;
            if (showDebugText)
                debugText.text = debugTextValue;
            // A pending patch takes priority, so the scene is loaded only when no restart is
            // needed.
            if (upToDate && !needsToCloseAndOpenLauncher) {
                GoToPostUpdateScene();
                upToDate = false;
            }

            if (needsToCloseAndOpenLauncher) {
                OpenRestartModalWindow();
                needsToCloseAndOpenLauncher = false;
            }

            // Only one queued event is dispatched per frame.
            if (eventQueue.Count > 0) {
                var e = eventQueue.Dequeue();
                EventManager.instance.DispatchEvent(e.eventName, e.eventData);
            }
        }

        /// <summary>
        /// Drains every queued popup action, including those queued from the worker thread, so
        /// popups are created on the main thread.
        /// </summary>
        public void LateUpdate() {
            while (GlobalPopupMessageQueue.messageQueue.Count > 0) {
                GlobalPopupMessageQueue.messageQueue.Dequeue()?.Invoke();
            }
        }

        /// <summary>
        /// Interrupt raises ThreadInterruptedException in the worker when it sleeps or waits. In
        /// CheckFiles that lands in the generic exception handler.
        /// </summary>
        void OnDestroy() {
            if (updatingThread != null) {
                updatingThread.Interrupt();
                AddMessage("[Game Exit] Aborted Patching Thread!");
            }
        }

        /// <summary>
        /// The timer runs only while a WebClient is registered and busy. When it reaches zero, the
        /// timeout is recorded and the client reference is dropped.
        /// </summary>
        void DetectConnectionLostDuringUpdate() {
            if (downloadWebClient != null)
                if (downloadWebClient.IsBusy) {
                    downloadTimeOutTimer -= Time.unscaledDeltaTime;
                    if (downloadTimeOutTimer <= 0) {
                        // CancelAsync makes the client raise DownloadFileCompleted as cancelled,
                        // which pulses the waiting worker thread.
                        downloadWebClient.CancelAsync();
                        downloadError = WebClientDownloadErrorCode.TimedOut;
                        downloadWebClient = null;
                    }
                }
        }

        /// <summary>
        /// The Restart button of this popup runs StartPatcherAndClose.
        /// </summary>
        void OpenRestartModalWindow() {
            eventQueue.Enqueue((UPDATE_READY_EVENT, new object()));
            GlobalPopupMessageQueue.ModalPopUpMessage(statusMessages.updateDownloaded, "Restart", StartPatcherAndClose);
        }

        /// <summary>
        /// Throws when no scene name is set, instead of staying on the current scene.
        /// </summary>
        void GoToPostUpdateScene() {
            AddMessage("Going to Post Update Scene");
            if (!string.IsNullOrEmpty(nextSceneAfterUpdate))
                SceneManager.LoadScene(nextSceneAfterUpdate);
            else
                throw new ArgumentNullException("nextSceneAfterUpdate", "NextSceneAfterUpdate field is missing!");
        }

        /// <summary>
        /// Text is added to the on-screen log only when a debug Text is assigned, but every message
        /// goes to the Unity console.
        /// </summary>
        void AddMessage(string message) {
            if (debugText)
                debugTextValue += message + "\r\n";
            Debug.Log(message);
        }

        /// <summary>
        /// Runs on the worker thread. A false result leaves upToDate unset, so the scene does not
        /// advance; either the restart popup or an error popup takes over.
        /// </summary>
        void CheckForUpdates() {
            upToDate = CheckFiles();
        }

        // PUBLIC API, does not need to set off upToDate
        // because that may have already been accomplished
        // and it's causing an even further delay.
        public bool CheckFiles() {
            // Stays false on every path that ends with an error or a dead version.
            var serverFilesUpToDate = false;
            try {
                // For a dead version, the reinstall popup has already been queued, so the check
                // stops without loading the next scene.
                CheckIfGameVersionIsDead(out var gameIsDead);
                if (gameIsDead) return serverFilesUpToDate;

                DownloadFileList(out var fileListText);

                // it's easier to compare the checksums
                // of each version + file list combination
                md5FileListTextChecksum = GetStringMD5Hash(fileListText);
                // A matching stored checksum skips all per-file hashing. The checksum is rewritten
                // and the status message is shown for two seconds before the worker returns.
                if (CheckIfApplicationAlreadyUpdatedToThisFilelist(md5FileListTextChecksum)) {
                    AttemptToFileWriteFilelistMD5(md5FileListTextChecksum);
                    DisplayStatusText(statusMessages.gameUpToDate);
                    Thread.Sleep(2000);
                    // no need to update if it's the same
                    return true;
                }

                AnalyzeDownloadedFileList(fileListText, out string[] _files);

                // Scanning fills filesToUpdate and must run before the conflict checks, which walk
                // its keys.
                ScanFilelistForFilesToUpdate(_files);
                // Unlisted installed files are gathered here, so a list with no changed files can
                // still require a patch.
                DetectFilesNotFoundInFilelist(_files);

                // On Mac, any pending change combined with a failed write test in the root
                // directory aborts with UnauthorizedAccessException.
                if (gameNeedsToUpdate && MacCheckIfAdminRightsAreNeeded())
                    throw new UnauthorizedAccessException("Sorry, Mac can't self-update without admin permissions yet.");

                // Conflicts are cleared before downloading, because AttemptToDownloadFile creates
                // folders along each listed path.
                DetectFileConflicts(out var conflictedPaths);
                ResolveFileConflicts(conflictedPaths);
                // The cache is kept only when it was filled for this same list, so interrupted
                // downloads can resume from cached files.
                PurgeTempDownloadFolderIfNeeded(md5FileListTextChecksum);
                // Written after the purge, so the record always describes the current cache
                // contents.
                AddFilelistHashSignatureToTempFolder(md5FileListTextChecksum);
                CreateFileDeletionListIfNeeded();
                // Each file is downloaded and verified in list order; a file that still fails
                // verification aborts the whole check.
                DownloadMissingFilesToTempFolder();
                CreateFilePermissionsListIfNeeded();

                // A pending patch returns false. The restart popup then comes from
                // needsToCloseAndOpenLauncher, not from upToDate.
                if (gameNeedsToUpdate) {
                    RequestPatcher();
                    return false;
                }

                // Reached only when nothing was missing, mismatched or unlisted, so the list
                // checksum can be stored as applied.
                AttemptToFileWriteFilelistMD5(md5FileListTextChecksum);
                DisplayStatusText(statusMessages.gameUpToDate);
                Thread.Sleep(2000);
                // no updated needed
                return true;
            } catch (WebException e) {
                displayWebException(e);
                DisplayStatusText(statusMessages.errorDetectedDuringUpdate);
            } catch (UnauthorizedAccessException e) {
                displayUnauthorizedAccessException(e);
                DisplayStatusText(statusMessages.errorDetectedDuringUpdate);
            } catch (Exception e) {
                displayGenericException(e);
                DisplayStatusText(statusMessages.errorDetectedDuringUpdate);
            }

            return serverFilesUpToDate;
        }

        /// <summary>
        /// Writes the permissions file only on Mac, and only when the list header enabled
        /// collection of permissions.
        /// </summary>
        void CreateFilePermissionsListIfNeeded() {
            if (buildOperatingSystem == OperatingSystem.Mac) {
                if (permissionsList != null) {
                    var permissionsFilePath = Path.Combine(temporaryCachePath, PERMISSIONS_LIST_FILENAME);
                    CreatePermissionsFileToDisk(permissionsFilePath);
                }
            }
        }

        #endregion

        #region File Versioning

        /// <summary>
        /// A missing URL, a failed download or unreadable data all count as not dead. Only an exact
        /// version match stops the update.
        /// </summary>
        void CheckIfGameVersionIsDead(out bool gameIsDead) {
            DeadVersionData deadData;
            gameIsDead = false;
            if (string.IsNullOrWhiteSpace(serverDeadVersionListURL)) return;
            DownloadDeadVersionFile(out string deadText);
            gameIsDead = InterpretDeadVersionData(deadText, out deadData);

            if (gameIsDead) {
                AddMessage("This game version " + appVersion + " is dead. Reinstall it please.");
                GlobalPopupMessageQueue.ModalPopUpMessage(
                    statusMessages.gameIsDeadReinstallPrompt,
                    "Reinstall",
                    () => {
                        // The download link is opened only when one is present; the game closes
                        // either way.
                        if (!string.IsNullOrWhiteSpace(deadData.downloadLink))
                            Application.OpenURL(deadData.downloadLink);
                        CloseGame();
                    }
                );
            }
        }

        /// <summary>
        /// Download failures are logged and turned into an empty string, which
        /// InterpretDeadVersionData treats as not dead.
        /// </summary>
        void DownloadDeadVersionFile(out string deadText) {
            AddMessage("Downloading dead.json from " + serverDeadVersionListURL);
            using (WebClient wc = new WebClient()) {
                wc.Credentials = new NetworkCredential("anonymous", "janeDoe@contoso.com");
                try {
                    deadText = wc.DownloadString(serverDeadVersionListURL);
                } catch (Exception e) {
                    AddMessage("Failed to download dead.json due to " + e);
                    deadText = "";
                }
            }
        }

        /// <summary>
        /// Any exception while parsing or looking up versions is logged and treated as not dead.
        /// </summary>
        bool InterpretDeadVersionData(string deadText, out DeadVersionData deadData) {
            try {
                if (string.IsNullOrWhiteSpace(deadText)) {
                    deadData = null;
                    return false;
                }

                deadData = JsonUtility.FromJson<DeadVersionData>(deadText);
                if (deadData == null) return false;

                // Mac builds check the Mac game and launcher lists; every other OS checks the
                // Windows lists.
                var deadVersions = buildOperatingSystem == OperatingSystem.Mac
                    ? deadData.macGameDeadVersions.Concat(deadData.macLauncherDeadVersions)
                    : deadData.windowsGameDeadVersions.Concat(deadData.windowsLauncherDeadVersions);
                // Matching is exact, so appVersion 1.2.0 does not match an entry of 1.2.
                foreach (string str in deadVersions)
                    if (appVersion == str) {
                        return true;
                    }
            } catch (Exception e) {
                AddMessage("Failed to interpret dead.json data: " + e);
                deadData = null;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when the stored file holds exactly this checksum and the user did not
        /// hold Control during the pause.
        /// </summary>
        bool CheckIfApplicationAlreadyUpdatedToThisFilelist(string checksum) {
            var md5FilePath = GetChecksumFilePath();
            if (File.Exists(md5FilePath) && File.ReadAllText(md5FilePath) == checksum) {
                if (DetectChecksumSkipCancelInput())
                    return false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The three-second pause gives the user time to hold Control. The flag is set by Update on
        /// the main thread, and a cancel shows a message for another three seconds.
        /// </summary>
        bool DetectChecksumSkipCancelInput() {
            Thread.Sleep(3000);
            if (cancelChecksumCheck) {
                DisplayStatusText(statusMessages.detectedChecksumCancel);
                Thread.Sleep(3000);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Write errors are only logged, so the check continues; without a stored checksum, the
        /// next launch hashes every file again.
        /// </summary>
        void AttemptToFileWriteFilelistMD5(string hash) {
            var md5FilePath = GetChecksumFilePath();
            try {
                AddMessage("Attempting to write the filelist checksum to disk.");
                File.WriteAllText(md5FilePath, hash);
            } catch (UnauthorizedAccessException) {
                AddMessage("[PERMISSION CHECK] Not authorized to write the checksum!");
            } catch (Exception) {
                AddMessage("[PERMISSION CHECK] Error detected while writing the checksum!");
            }
        }

        /// <summary>
        /// On Mac the checksum is kept in the data path; on other systems it is kept in the root
        /// directory.
        /// </summary>
        string GetChecksumFilePath() =>
            Path.Combine(
                buildOperatingSystem == OperatingSystem.Mac ? dataPath : rootDirectory,
                CHECKSUM_FILENAME
            );

        /// <summary>
        /// Collects, for each file to download, at most one path that blocks it.
        /// </summary>
        void DetectFileConflicts(out HashSet<string> markedPaths) {
            markedPaths = new HashSet<string>();
            foreach (string path in filesToUpdate.Keys) ScanPathForFileConflicts(path, markedPaths);
        }

        /// <summary>
        /// Marks a directory that sits where the file should be, or the first file that sits where
        /// one of the file's folders should be. For example, with a/b.txt listed and a as a file,
        /// root/a is marked.
        /// </summary>
        void ScanPathForFileConflicts(string missingFilePath, HashSet<string> markedPaths) {
            if (string.IsNullOrEmpty(missingFilePath)) return;
            // This check is relative to the current directory, which CacheRequiredFields also used
            // as the root directory.
            if (File.Exists(missingFilePath)) return;
            var fileRootPath = Path.Combine(rootDirectory, missingFilePath);
            if (Directory.Exists(fileRootPath)) {
                markedPaths.Add(fileRootPath);
                return;
            }

            missingFilePath = missingFilePath.Replace("\\", "/");
            var tokens = missingFilePath.Split('/');
            var currentPath = rootDirectory;
            foreach (string tok in tokens) {
                currentPath = Path.Combine(currentPath, tok);
                if (File.Exists(currentPath)) {
                    markedPaths.Add(currentPath);
                    return;
                }
            }
        }

        /// <summary>
        /// Errors are logged and rethrown, so CheckFiles shows its matching popup.
        /// </summary>
        void ResolveFileConflicts(HashSet<string> markedPaths) {
            try {
                foreach (string path in markedPaths) ResolveFileConflict(path);
            } catch (Exception e) {
                AddMessage("Encountered an error while resolving file conflict");
                throw e;
            }
        }

        /// <summary>
        /// Files are deleted directly, and directories are deleted with their contents.
        /// </summary>
        static void ResolveFileConflict(string badPath) {
            if (File.Exists(badPath))
                File.Delete(badPath);
            if (Directory.Exists(badPath))
                Directory.Delete(badPath, true);
        }

        /// <summary>
        /// Reloading the active scene runs Start again, which repeats the whole check.
        /// </summary>
        void RetryUpdate() {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        void displayWebException(Exception e) {
            AddMessage("Web Exception: " + e);
            GlobalPopupMessageQueue.ModalTwoOptionPopUpMessage(
                "Please check your internet connection and try again.",
                "Quit",
                "Retry",
                CloseGame,
                RetryUpdate
            );
        }

        void displayUnauthorizedAccessException(Exception e) {
            AddMessage("UnauthorizedAccessException: " + e);
            GlobalPopupMessageQueue.ModalPopUpMessage(
                appNameInErrorMessages +
                " ran into an issue and does not have permission to update files in the application's current directory.\n" +
                "Please run as an administrator.",
                "Quit",
                CloseGame
            );
        }

        void displayGenericException(Exception e) {
            AddMessage("Generic Exception: " + e);
            GlobalPopupMessageQueue.ModalPopUpMessage(
                "Something went wrong during the update.\n" +
                "Please restart " + appNameInErrorMessages + " as an administrator. " +
                "If that does not resolve the issue, please re-install " + appNameInErrorMessages + ".",
                "Quit",
                CloseGame
            );
        }

        #endregion
        #region Downloading Updates

        /// <summary>
        /// The counter starts at 1, so with 4 files the status shows 1 of 4 through 4 of 4.
        /// </summary>
        void DownloadMissingFilesToTempFolder() {
            AddMessage("Downloading missing files to temporary storage.");
            var counter = 1;
            CreateTempDownloadFolder();
            foreach (var item in filesToUpdate) {
                AddMessage("Attempting to update " + item.Key + " " + item.Value);
                DisplayStatusText(string.Format(statusMessages.downloadingFileXOfTotal, counter, filesToUpdate.Count));
                // Queued before the download starts, so the event reports the file being fetched
                // rather than one already finished.
                eventQueue.Enqueue((FILE_DOWNLOADED_EVENT, new FileDownloadedEventData(counter++, filesToUpdate.Count)));
                // Passing true lets a file already in the cache skip the network and go straight
                // to verification.
                DownloadFile(item.Key, item.Value, true);
            }
        }

        void CreateTempDownloadFolder() {
            tempDownloadFolder = Path.Combine(temporaryCachePath, TEMPORARY_DOWNLOAD_FOLDER);
            Directory.CreateDirectory(tempDownloadFolder);
        }

        /// <summary>
        /// Finds installed files that are not in the list, marking them for deletion. It also marks
        /// directories whose whole contents are being removed.
        /// </summary>
        void DetectFilesNotFoundInFilelist(string[] _files) {
            HashSet<string> filesListedOnServer = new HashSet<string>();
            HashSet<string> unlistedDirectories = new HashSet<string>();
            HashSet<string> dirNameSet = new HashSet<string>();

            // A directory qualifies only if it is non-empty, every file in it is marked, and every
            // subdirectory is unlisted and already marked. The deepest-first order below lets
            // children be decided before their parents.
            bool CanDirectoryBeDeleted(string directory) {
                var dirInfo = new DirectoryInfo(directory);
                var contents = dirInfo.GetFileSystemInfos();
                if (contents.Length == 0) return false;
                foreach (var info in contents) {
                    var fixedPath = info.FullName.Replace("\\", "/");
                    switch (info) {
                        case FileInfo _ when !filesMarkedForDeletion.Contains(fixedPath):
                            return false;
                        case DirectoryInfo _ when (!unlistedDirectories.Contains(fixedPath) || !directoriesMarkedForDeletion.Contains(fixedPath)):
                            return false;
                    }
                }

                return true;
            }

            // Adds each ancestor folder of a listed path. For a/b/c.txt it adds root/a/b and then
            // root/a; a top-level file adds the root itself.
            void RecursivelyAcquireDirectoryNames(string path, HashSet<string> dirSet) {
                var lastDirPath = Path.GetDirectoryName(path);
                dirNameSet.Add(Path.Combine(rootDirectory, lastDirPath).Replace("\\", "/"));
                var index = lastDirPath.LastIndexOf('/');
                while (index != -1) {
                    lastDirPath = lastDirPath.Substring(0, index);
                    if (!string.IsNullOrWhiteSpace(lastDirPath))
                        dirNameSet.Add(Path.Combine(rootDirectory, lastDirPath).Replace("\\", "/"));
                    index = lastDirPath.LastIndexOf('/');
                }
            }

            // Starts at 1 to skip the header line; the first tab-separated field of each entry is
            // its path.
            for (var i = 1; i < _files.Length; i++) {
                if (string.IsNullOrWhiteSpace(_files[i])) continue;
                var filePath = _files[i].Split('\t')[0].Replace("\\", "/");
                RecursivelyAcquireDirectoryNames(filePath, dirNameSet);
                var fixedPath = Path.Combine(rootDirectory, filePath).Replace("\\", "/");
                filesListedOnServer.Add(fixedPath);
            }

            // On Mac only the game's .app bundle is scanned; elsewhere the whole root directory is
            // scanned.
            var rootRemovalPath = buildOperatingSystem == OperatingSystem.Mac
                ? Path.Combine(rootDirectory, gameFullExe + ".app")
                : rootDirectory;
            var fullDir = new DirectoryInfo(rootRemovalPath);
            var dirNameList = new List<FileSystemInfo>();
            // Breadth-first walk that uses the list as a queue, appending each directory's
            // children as it is reached.
            dirNameList.AddRange(fullDir.GetFileSystemInfos());
            while (dirNameList.Count > 0) {
                var info = dirNameList[0];
                dirNameList.RemoveAt(0);
                switch (info) {
                    case FileInfo _: {
                        var fixedPath = info.FullName.Replace("\\", "/");
                        // Debug symbol files (.pdb), the checksum file and the external config
                        // file are never marked, even when unlisted.
                        if (!filesListedOnServer.Contains(fixedPath)
                            && !fixedPath.EndsWith(".pdb")
                            && info.Name != CHECKSUM_FILENAME
                            && info.Name != externalConfigFileName
                        ) {
                            filesMarkedForDeletion.Add(fixedPath);
                            var fileDirName = Path.GetDirectoryName(info.FullName).Replace("\\", "/");
                            // The folder of a marked file becomes a candidate for deletion only
                            // when no listed file lives in or below it.
                            if (!dirNameSet.Contains(fileDirName) && !unlistedDirectories.Contains(fileDirName))
                                unlistedDirectories.Add(fileDirName);
                        }

                        break;
                    }
                    case DirectoryInfo _: {
                        dirNameList.AddRange(((DirectoryInfo) info).GetFileSystemInfos());
                        var fixedPath = info.FullName.Replace("\\", "/");
                        if (!dirNameSet.Contains(fixedPath) && !unlistedDirectories.Contains(fixedPath))
                            unlistedDirectories.Add(fixedPath);
                        break;
                    }
                }
            }

            var sortedList = new List<string>();
            foreach (var dir in unlistedDirectories) sortedList.Add(dir);
            // Sorted by separator count, most first. For example, /r/a/b (3) comes before /r/a
            // (2), so subfolders are marked before their parents are tested.
            sortedList = sortedList.OrderByDescending(p => p.Count(c =>
                c == Path.DirectorySeparatorChar ||
                c == Path.AltDirectorySeparatorChar)).ToList();

            foreach (var dir in sortedList)
                if (CanDirectoryBeDeleted(dir))
                    directoriesMarkedForDeletion.Add(dir);

            // Only file deletions force a patch. A directory is never marked without marked files
            // inside it.
            if (filesMarkedForDeletion.Count > 0) gameNeedsToUpdate = true;
        }

        /// <summary>
        /// Writes one f: line per file, then one d: line per directory in deepest-first order.
        /// Nothing is written when no file is unlisted.
        /// </summary>
        void CreateFileDeletionListIfNeeded() {
            if (filesMarkedForDeletion.Count > 0) {
                var s = new StringBuilder();
                foreach (var file in filesMarkedForDeletion) s.AppendLine("f:" + file);
                foreach (var dir in directoriesMarkedForDeletion) s.AppendLine("d:" + dir);
                File.WriteAllText(Path.Combine(temporaryCachePath, DELETION_LIST_FILENAME), s.ToString());
            }
        }

        void ScanFilelistForFilesToUpdate(string[] _files) {
            AddMessage("Looking through " + _files.Length + " files for updates.");
            DisplayStatusText(statusMessages.checkingForOutdatedFiles);

            var firstLine = _files[0].Split(new[] {'\t'}, StringSplitOptions.RemoveEmptyEntries);
            if (firstLine.Length >= 2 && firstLine[1].StartsWith("v1.0")
                                      && buildOperatingSystem == OperatingSystem.Mac) {
                permissionsList = new StringBuilder();
            }

            // Each entry needs at least a path and an MD5, and the path must stay inside the root
            // directory; otherwise an IOException stops the check.
            for (var i = 1; i < _files.Length; i++) {
                if (string.IsNullOrWhiteSpace(_files[i])) continue;
                var md5Split = _files[i].Split('\t');
                if (md5Split.Length < 2)
                    throw new IOException("Incorrectly formatted filelist entry! " + _files[i]);
                md5Split[0] = md5Split[0].Replace("\\", "/");
                if (!IsPathWithinFolder(rootDirectory, md5Split[0]))
                    throw new IOException("Incorrectly formatted filelist entry! " + _files[i]);
                // Existing files are hashed and compared; missing ones are queued for download
                // without hashing.
                if (File.Exists(Path.Combine(rootDirectory, md5Split[0])))
                    CheckIfFileOutdated(md5Split);
                else MarkFileForDownload("due to it being missing", md5Split);
            }
        }

        /// <summary>
        /// Resolves both paths to full form and tests the prefix. A trailing slash is added so
        /// /game does not accept /gamefoo/x. For example, base /game with ../etc/x resolves to
        /// /etc/x and is rejected.
        /// </summary>
        static bool IsPathWithinFolder(string baseFolder, string relativePath) {
            var folder = string.IsNullOrEmpty(baseFolder) ? "." : baseFolder;
            var basePath = Path.GetFullPath(folder).Replace("\\", "/").TrimEnd('/') + "/";
            var fullPath = Path.GetFullPath(Path.Combine(folder, relativePath)).Replace("\\", "/");
            // Ordinal comparison is case-sensitive, so paths that differ only in letter case do
            // not match.
            return fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }

        void CheckIfFileOutdated(string[] _md5split) {
            var myMd5 = GetFileMD5Hash(_md5split[0]);
            if (myMd5 != _md5split[1])
                MarkFileForDownload("due to mismatched md5", _md5split);
        }

        /// <summary>
        /// When a fourth field exists and permissions are being collected, a line of the form
        /// permission:path is appended for the patcher.
        /// </summary>
        void MarkFileForDownload(string why, string[] _md5split) {
            AddMessage("Updating file " + _md5split[0] + " " + why);
            filesToUpdate.Add(_md5split[0], _md5split[1]);
            gameNeedsToUpdate = true;
            if (permissionsList != null && _md5split.Length > 3) {
                permissionsList.Append(_md5split[3] + ":" + _md5split[0] + "\n");
            }
        }

        void AddFilelistHashSignatureToTempFolder(string fileListMD5) {
            var outPath = Path.Combine(temporaryCachePath, CHECKSUM_FILENAME);
            File.WriteAllText(outPath, fileListMD5);
        }

        /// <summary>
        /// Clears the download cache unless its recorded checksum equals the current one; a missing
        /// record also clears it.
        /// </summary>
        void PurgeTempDownloadFolderIfNeeded(string checksum) {
            var md5RecordPath = Path.Combine(temporaryCachePath, CHECKSUM_FILENAME);
            if (!File.Exists(md5RecordPath)) {
                AttemptToDeleteTempFolder();
                return;
            }

            if (File.ReadAllText(md5RecordPath) == checksum) return;
            AttemptToDeleteTempFolder();
        }

        void AttemptToDeleteTempFolder() {
            var tempPath = Path.Combine(temporaryCachePath, TEMPORARY_DOWNLOAD_FOLDER);
            if (Directory.Exists(tempPath)) Directory.Delete(tempPath, true);
        }

        string GetFileMD5Hash(string filePath) => _getFileMD5HashFromFilePath(filePath, rootDirectory);

        string GetTempFileMD5Hash(string filePath) => _getFileMD5HashFromFilePath(filePath, tempDownloadFolder);

        string GetStringMD5Hash(string input) => _getFileMD5HashFromString(input);

        /// <summary>
        /// Hashes the file opened with read-write sharing and returns lowercase hex without dashes,
        /// the form compared against the list's MD5 values.
        /// </summary>
        string _getFileMD5HashFromFilePath(string filePath, string root) {
            using (var md5 = MD5.Create()) {
                using (var stream =
                    new FileStream(Path.Combine(root, filePath), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                    var hash = md5.ComputeHash(stream);
                    return BitConverter.ToString(hash).Replace("-", "").ToLower();
                }
            }
        }

        /// <summary>
        /// The text is encoded as ASCII, so any non-ASCII character becomes a question mark before
        /// hashing.
        /// </summary>
        string _getFileMD5HashFromString(string input) {
            using (MD5 md5 = MD5.Create()) {
                byte[] inputBytes = Encoding.ASCII.GetBytes(input);
                var hash = md5.ComputeHash(inputBytes);
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }

        void AnalyzeDownloadedFileList(string fileListText, out string[] _files) {
            // Handles Windows, Unix and old Mac line endings; blank lines are dropped.
            _files = fileListText.Split(new string[] {"\r\n", "\n", "\r"}, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Failures are logged and rethrown, so a WebException reaches the Retry popup in
        /// CheckFiles.
        /// </summary>
        void DownloadFileList(out string fileListText) {
            AddMessage("Downloading server file md5 list " + serverFileListURL);
            DisplayStatusText(statusMessages.downloadingFileList);

            using (WebClient wc = new WebClient()) {
                wc.Credentials = new NetworkCredential("anonymous", "janeDoe@contoso.com");
                try {
                    fileListText = wc.DownloadString(serverFileListURL);
                } catch (Exception e) {
                    AddMessage("failed to download server file list due to " + e);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Only stores the text; Update copies it to the UI on the main thread.
        /// </summary>
        public void DisplayStatusText(string message) {
            currentStatusMessage = message;
        }

        /// <summary>
        /// Only raises the flag; Update opens the restart popup on the next frame.
        /// </summary>
        public void RequestPatcher() {
            AddMessage("Ready to install updates!");
            DisplayStatusText(statusMessages.updateDownloaded);
            needsToCloseAndOpenLauncher = true;
        }

        /// <summary>
        /// Mac launches the patcher only when the root directory is writable. Windows writes its
        /// batch file, adds a start-game script when elevation is needed, and launches with or
        /// without elevation. Launch errors are logged, and the game quits in every case.
        /// </summary>
        public void StartPatcherAndClose() {
            try {
                if (buildOperatingSystem == OperatingSystem.Mac)
                {
                    if (MacCheckIfAdminRightsAreNeeded() == false)
                    {
                        StartMacUpdaterWithoutAdminRights();
                    }
                }
                else if (buildOperatingSystem == OperatingSystem.Windows)
                {
                    var adminRightsNeeded = WindowsCheckIfAdminRightsAreNeeded();
                    // The batch text is written to the patcher path inside the temporary cache,
                    // not inside the install folder.
                    var updaterFullPath = Path.Combine(temporaryCachePath, patcherFullExe).Replace("\\", "/");
                    var startGameFullPath = Path.Combine(temporaryCachePath, "startgame.bat").Replace("\\", "/");
                    CreateUpdateBatchFileToDisk(updaterFullPath, windowsBatchFileText.text);
                    if (adminRightsNeeded) CreateStartGameBatchFileToDisk(startGameFullPath);
                    StartWindowsUpdateFileProcess(updaterFullPath, adminRightsNeeded);
                }
            } catch {
                AddMessage("Failed to open Patcher.");
            }

            CloseGame();
        }

        /// <summary>
        /// Passes this process ID, the download folder, the root, the game name and the list
        /// checksum, in that order.
        /// </summary>
        void StartMacUpdaterWithoutAdminRights() {
            var updaterFullPath = Path.Combine(rootDirectory, patcherFullExe).Replace("\\", "/");
            var p = new Process {
                StartInfo = {
                    FileName = updaterFullPath,
                    UseShellExecute = false,
                    WorkingDirectory = rootDirectory,
                    Arguments = string.Format("{0} \"{1}\" \"{2}\" \"{3}\" \"{4}\"",
                        Process.GetCurrentProcess().Id,
                        tempDownloadFolder,
                        rootDirectory,
                        gameFullExe,
                        md5FileListTextChecksum
                    )
                }
            };
            p.Start();
        }

        void StartMacUpdaterWithAdminRights() {
            var updaterPath = Path.Combine(rootDirectory, patcherFullExe).Replace("\\", "/");
            var prompt = Application.productName + " needs permission to update.";
            var cmd = new[] {
                string.Format("-e 'set GAMEPID to quoted form of \"{0}\"'", Process.GetCurrentProcess().Id),
                "-e 'set SRC to quoted form of \"" + tempDownloadFolder + "\"'",
                "-e 'set DEST to quoted form of \"" + rootDirectory + "\"'",
                "-e 'set GAMENAME to quoted form of \"" + gameFullExe + "\"'",
                "-e 'set MD5CHECKSUM to quoted form of \"" + md5FileListTextChecksum + "\"'",
                "-e 'set FAKEPATCHER to quoted form of \"" + updaterPath + "\"'",
                "-e 'set COMMAND to ((FAKEPATCHER) & \" \" & (GAMEPID) & \" \" & (SRC) & \" \" & (DEST) & \" \" & (GAMENAME) & \" \" & (MD5CHECKSUM))'",
                "-e 'display dialog \"\" & (COMMAND) & \"\"'", // okay popup
                "-e 'do shell script \"bash \" & (COMMAND) & \"\" with prompt \"" + prompt +
                "\" with administrator privileges'"
            };
            var args = "";
            foreach (var c in cmd) args += c + " ";

            var p = new Process {
                StartInfo = {
                    FileName = "osascript",
                    WorkingDirectory = rootDirectory,
                    Arguments = args
                }
            };
            p.Start();
        }

        /// <summary>
        /// Tries to create and remove x.txt in the root through bash. Output other than 0 on the
        /// first line means elevation is needed.
        /// </summary>
        bool MacCheckIfAdminRightsAreNeeded() {
            var p = new Process {
                StartInfo = {
                    FileName = "/bin/bash",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    WorkingDirectory = rootDirectory,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Arguments = "-c \"if touch x.txt && rm -f x.txt; then echo 0; else echo 9999; fi\""
                }
            };
            p.Start();
            var n = p.StandardOutput.ReadLine(); // grab first output line
            p.WaitForExit();
            var elevationNeeded = n.Trim() != "0";
            return elevationNeeded;
        }

        /// <summary>
        /// Copies NUL into a randomly named file and deletes it. The /v switch enables delayed
        /// expansion for !RNG!, and any output other than 0 means elevation is needed.
        /// </summary>
        bool WindowsCheckIfAdminRightsAreNeeded() {
            var p = new Process {
                StartInfo = {
                    FileName = "cmd",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    WorkingDirectory = rootDirectory,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    // Batch File : https://ss64.com/nt/windows_write_access_test.html
                    Arguments = "/v /c set \"RNG=%random%-%random%-%random%-%random%-%random%.txt\" >NUL && " +
                                "copy /y /b NUL !RNG! >NUL && del /f /q !RNG! >NUL && echo 0 || echo 9999"
                }
            };
            p.Start();
            var n = p.StandardOutput.ReadLine(); // grab first output line
            p.WaitForExit();
            var elevationNeeded = n.Trim() != "0";
            return elevationNeeded;
        }

        /// <summary>
        /// On Windows the whole temporary cache is passed as the source, so the patcher receives
        /// the downloads, the checksum file and any lists together.
        /// </summary>
        void StartWindowsUpdateFileProcess(string updaterFullPath, bool adminRightsNeeded) {
            var pid = Process.GetCurrentProcess().Id;
            var sourcePathStr = temporaryCachePath.Replace("\\", "/");
            var destPathStr = rootDirectory.Replace("\\", "/");
            var gameFilePathStr = Path.Combine(rootDirectory, gameFullExe).Replace("\\", "/");
            var p = new Process {
                StartInfo = {
                    FileName = "cmd",
                    UseShellExecute = true,
                    WorkingDirectory = rootDirectory,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Arguments = string.Format("/c \"\"{0}\" {1} \"{2}\" \"{3}\" \"{4}\" \"{5}\" {6}\"",
                        updaterFullPath,
                        pid,
                        sourcePathStr,
                        destPathStr,
                        gameFilePathStr,
                        md5FileListTextChecksum,
                        adminRightsNeeded ? 0 : 9999
                    ) //0 not blocker, 9999 dynamic blocker, error code on bad path
                }
            };
            // With shell execution enabled, the runas verb asks Windows to start the command
            // elevated.
            if (adminRightsNeeded) p.StartInfo.Verb = "runas";

            p.Start();
        }

        public void CloseGame() {
            Application.Quit();
        }

        void CreateUpdateBatchFileToDisk(string batchFilePath, string batchFileText) {
            File.WriteAllText(batchFilePath, batchFileText);
        }

        /// <summary>
        /// The script changes to the install folder, starts the game, then deletes itself through
        /// %~f0, the batch file's own full path.
        /// </summary>
        void CreateStartGameBatchFileToDisk(string startGameFilePath) {
            var destPathStr = rootDirectory.Replace("\\", "/");

            var script =
                "@echo off\r\n" +
                "cd \"" + destPathStr + "\"\r\n" +
                "start \"\" \"" + gameFullExe + "\"\r\n" +
                "del /f /q \"%~f0\"";

            File.WriteAllText(startGameFilePath, script);
        }

        void CreatePermissionsFileToDisk(string filePath) {
            File.WriteAllText(filePath, permissionsList.ToString());
        }

        #endregion
        #region Download Code

        /// <summary>
        /// Downloads and then verifies the file. Retries come from VerifyDownloadedFile calling
        /// back here with the cache check off, so a retry always downloads again.
        /// </summary>
        public void DownloadFile(string _fileName, string _serverMD5, bool checkIfExistsInTempFolder = false) {
            AddMessage("Starting Download for " + _fileName);
            AttemptToDownloadFile(_fileName, checkIfExistsInTempFolder);
            VerifyDownloadedFile(_fileName, _serverMD5);
        }

        /// <summary>
        /// Hashes the cached copy and retries on mismatch until the failure limit is reached.
        /// </summary>
        void VerifyDownloadedFile(string _fileName, string _serverMD5) {
            var myMd5 = GetTempFileMD5Hash(_fileName);
            AddMessage("[UPDATE] Newly downloaded mymd5: " + myMd5 + " serverMD5: " + _serverMD5);
            if (downloadFailures < DOWNLOAD_FAILURE_LIMIT && myMd5 != _serverMD5) {
                downloadFailures++;
                if (downloadFailures >= DOWNLOAD_FAILURE_LIMIT) {
                    File.Delete(Path.Combine(tempDownloadFolder, _fileName));
                    downloadFailures = 0;
                    throw new Exception("Too many download failures");
                }

                DownloadFile(_fileName, _serverMD5);
            }

            downloadFailures = 0;
        }

        /// <summary>
        /// Both roots must contain the path. The URL is the list URL with fileList.txt removed plus
        /// the relative path, with forward slashes.
        /// </summary>
        void AttemptToDownloadFile(string _fileName, bool checkIfExistsInTempFolder = false) {
            if (!IsPathWithinFolder(rootDirectory, _fileName) || !IsPathWithinFolder(tempDownloadFolder, _fileName))
                throw new IOException("Invalid file path " + _fileName);
            //Download File from Server
            string serverUrl = Path.Combine(
                serverFileListURL.Replace("fileList.txt", ""),
                _fileName
            ).Replace("\\", "/");
            var rootFilePath = Path.Combine(rootDirectory, _fileName).Replace("\\", "/");
            var tempFilePath = Path.Combine(tempDownloadFolder, _fileName).Replace("\\", "/");

            try {
                // The matching folder is created in the install directory as well as in the cache,
                // before anything is downloaded.
                var rootDirectoryPath = Path.GetDirectoryName(rootFilePath).Replace("\\", "/");
                if (!Directory.Exists(rootDirectoryPath))
                    Directory.CreateDirectory(rootDirectoryPath);

                var tempDirectoryPath = Path.GetDirectoryName(tempFilePath);
                if (!Directory.Exists(tempDirectoryPath))
                    Directory.CreateDirectory(tempDirectoryPath);
            } catch (Exception e) {
                throw e;
            }

            // A file already in the cache returns early but is still hashed afterwards, so a
            // partial copy is downloaded again.
            if (checkIfExistsInTempFolder) {
                AddMessage("File " + tempFilePath + " found in cache. Skipping to verification.");
                if (File.Exists(tempFilePath)) return;
            }


            try {
                AddMessage("Downloading from " + serverUrl + " to " + tempFilePath);
                DownloadFileWC(new Uri(serverUrl), tempFilePath);
            } catch (Exception e) {
                AddMessage("Failed to download file due to " + e);
                throw e;
            }
        }

        enum WebClientDownloadErrorCode {
            OK,
            TimedOut
        }

        /// <summary>
        /// The worker holds the lock from before DownloadFileAsync until Monitor.Wait releases it.
        /// This way the completion handler cannot pulse before the wait has begun.
        /// </summary>
        public void DownloadFileWC(Uri uri, string destination) {
            using (WebClient client = new WebClient()) {
                client.Credentials = new NetworkCredential("anonymous", "janeDoe@contoso.com");
                // Registered so Update can measure stalls and cancel this client.
                downloadWebClient = client;
                downloadTimeOutTimer = downloadTimeOutTime;
                downloadError = WebClientDownloadErrorCode.OK;
                client.DownloadProgressChanged += HandleDownloadProgress;
                client.DownloadFileCompleted += HandleDownloadComplete;
                try {
                    var syncObject = new object();
                    lock (syncObject) {
                        AddMessage("Downloading from " + uri + " to " + destination);
                        client.DownloadFileAsync(uri, destination, syncObject);
                        Monitor.Wait(syncObject);
                    }

                    // A timeout surfaces as a WebException, so the user is offered Retry.
                    if (downloadError == WebClientDownloadErrorCode.TimedOut) {
                        throw new WebException("Timed Out!");
                    }
                } catch (Exception e) {
                    AddMessage("Failed to download file due to " + e);
                    throw e;
                }
            }
        }


        /// <summary>
        /// Runs on the WebClient's completion thread and locks the same object passed as user
        /// state, then wakes the waiting worker.
        /// </summary>
        public void HandleDownloadComplete(object sender, AsyncCompletedEventArgs e) {
            lock (e.UserState) {
                AddMessage("Download complete, moving to next file");
                downloadWebClient = null;
                // A cancellation counts as a timeout only when the stall timer has run out.
                if (e.Cancelled && downloadTimeOutTimer <= 0f)
                    downloadError = WebClientDownloadErrorCode.TimedOut;
                Monitor.Pulse(e.UserState);
            }
        }

        /// <summary>
        /// Any progress restarts the stall timer at the full timeout value.
        /// </summary>
        public void HandleDownloadProgress(object sender, DownloadProgressChangedEventArgs e) {
            downloadTimeOutTimer = downloadTimeOutTime;
        }

        #endregion
    }
}
