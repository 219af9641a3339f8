/*
 * Runs the desktop UpdateOperator against FileServer, a loopback HTTP server holding fixed files,
 * with a temporary install folder as the working directory. Each test fills the install folder and
 * the server's file list, then starts the updater. It joins the worker thread and lets a few
 * frames pass, so queued events, popups and scene loads appear. Then it checks the files written
 * to the install root or to Application.temporaryCachePath, the paths the server saw, the status
 * text and the popup. A file list is tab separated: a header line, then one path and the MD5 of
 * its content per line, with more columns in a v1 list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using OS = Advent.Core.UpdateOperator.OperatingSystem;

namespace Advent.Tests.Updater
{
    /// <summary>The update server for the tests: fixed files on a free loopback port; records the paths asked for.</summary>
    sealed class FileServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Files are keyed by path without a leading slash. They are written from the test thread
        /// and read from the serving thread, hence the locks.
        /// </summary>
        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        /// <summary>
        /// Every requested path in arrival order, including misses answered with 404.
        /// </summary>
        public readonly List<string> Requests = new List<string>();
        /// <summary>
        /// The URL ends in a slash, as an HttpListener prefix must.
        /// </summary>
        public readonly string Url = $"http://127.0.0.1:{FreePort()}/";

        public FileServer()
        {
            listener.Prefixes.Add(Url);
            listener.Start();
            // Requests are served on a background thread, so a GetContext that is still blocked
            // never keeps the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            // Binding to port 0 lets the OS choose an unused loopback port, which is read back and
            // released.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Add(string path, string text) { lock (files) files[path] = Encoding.UTF8.GetBytes(text); }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                // Closing the listener in Dispose makes GetContext throw, which ends the loop.
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                var path = ctx.Request.Url.AbsolutePath.TrimStart('/');
                byte[] body;
                lock (Requests) Requests.Add(path);
                lock (files) files.TryGetValue(path, out body);
                // A missing path gets a 404 with an empty body, and Close sends the response in
                // both cases.
                if (body != null) ctx.Response.OutputStream.Write(body, 0, body.Length);
                else ctx.Response.StatusCode = 404;
                ctx.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }

    /// <summary>The desktop update scene: an UpdateOperator in a temp install folder (its working directory) against a loopback server.</summary>
    public class UpdaterTests : EngineTest
    {
        /// <summary>
        /// The updater treats the working directory as the install root. The constructor changes it
        /// for each test, and Dispose restores this value.
        /// </summary>
        readonly string oldDirectory = Environment.CurrentDirectory;
        readonly FileServer server = new FileServer();
        /// <summary>
        /// One entry per FILE_DOWNLOADED_EVENT, as (current file, total files).
        /// </summary>
        readonly List<(int, int)> downloadEvents = new List<(int, int)>();
        /// <summary>
        /// The delegate is kept in a field so Dispose can remove the exact instance that was
        /// registered.
        /// </summary>
        readonly Action<object> onDownload;
        readonly string root;
        readonly string cache;

        public UpdaterTests()
        {
            Directory.CreateDirectory(Path.Combine(DataDir, "install"));
            // The install folder under DataDir becomes both the working directory and root.
            Environment.CurrentDirectory = Path.Combine(DataDir, "install");
            root = Environment.CurrentDirectory;
            cache = Application.temporaryCachePath;
            // The popup queue is cleared both here and in Dispose, so popups from one test do not
            // show up in the next.
            GlobalPopupMessageQueue.messageQueue.Clear();
            StandIn.AddResource("Prefabs/Pop-Up Windows", PopUpWindowsPrefab());
            onDownload = e => downloadEvents.Add((((FileDownloadedEventData)e).currentFile, ((FileDownloadedEventData)e).totalFiles));
            EventManager.instance.AddEventListener(UpdateOperator.FILE_DOWNLOADED_EVENT, onDownload);
        }

        public override void Dispose()
        {
            EventManager.instance.RemoveEventListener(UpdateOperator.FILE_DOWNLOADED_EVENT, onDownload);
            server.Dispose();
            Environment.CurrentDirectory = oldDirectory;
            GlobalPopupMessageQueue.messageQueue.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Lower-case hex MD5 of the text's ASCII bytes, the form the file lists and checksum files
        /// use here.
        /// </summary>
        static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.ASCII.GetBytes(text))).ToLowerInvariant();

        /// <summary>
        /// Writes a file under the install root after creating its folders, so Old/x.txt also
        /// creates Old.
        /// </summary>
        void Install(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, path)));
            File.WriteAllText(Path.Combine(root, path), text);
        }

        /// <summary>The update scene's object; this platform (not a Mac) reads the Windows settings.</summary>
        UpdateOperator Updater(Action<UpdateOperatorSettings> settings = null) => Make<UpdateOperator>("Updater", op =>
        {
            op.nextSceneAfterUpdate = "LoginScreen";
            op.updateStatusText = Child(op.transform, "Status").AddComponent<TextMeshProUGUI>();
            op.windowsBatchFileText = Resources.Load<TextAsset>("WindowsUpdateBatch");
            // These fields are set on windowsUpdateOperatorSettings because this platform reads
            // those. Both URLs point at the loopback server, and the build is described as Linux.
            var s = op.windowsUpdateOperatorSettings;
            (s.serverFileListURL, s.serverDeadVersionListURL) = (server.Url + "fileList.txt", server.Url + "dead.json");
            (s.gameFullExe, s.patcherFullExe, s.buildOperatingSystem) = ("Advent", "Patcher/Patcher", OS.Linux);
            // The test's own settings run last, so they override these defaults.
            settings?.Invoke(s);
        });

        /// <summary>Starts the updater, waits for its worker thread, then lets a few frames hand over its events and popups.</summary>
        UpdateOperator Run(Action<UpdateOperatorSettings> settings = null)
        {
            var op = Updater(settings);
            StandIn.Step();
            // The ?. lets a run that started no worker thread go straight on.
            Get<Thread>(op, "updatingThread")?.Join();
            StandIn.Frames(5);
            return op;
        }

        static GlobalPopUpWindows Popups => GlobalPopUpWindows.instance;

        [Fact]
        public void UpToDateInstallWritesItsChecksumAndGoesOnToTheNextScene()
        {
            Install("Advent", "game");
            // Advent is listed with the MD5 of "game", which matches the installed file, so
            // nothing needs downloading.
            var fileList = "advent\tv0\nAdvent\t" + Md5("game") + "\n";
            server.Add("fileList.txt", fileList);

            var op = Run();

            Assert.Equal("LoginScreen", SceneManager.GetActiveScene().name);
            Assert.Equal("Everything is up to date!", op.updateStatusText.text);
            // With nothing downloaded, the checksum of the whole list text goes to the install
            // root; after a download it goes to the cache instead.
            Assert.Equal(Md5(fileList), File.ReadAllText(Path.Combine(root, "filelistChecksum")));
            // Only the dead-version list and then the file list are fetched, in that order, and no
            // file content.
            Assert.Equal(new[] { "dead.json", "fileList.txt" }, server.Requests);
        }

        [Fact]
        public void ThisPlatformReadsTheWindowsSettingsNotTheMacOnes()
        {
            var op = Make<UpdateOperator>("Updater", o =>
            {
                // With checks off the updater copies its platform settings and moves on. Both
                // settings blocks get different values to show which one it took.
                o.checkForUpdates = false;
                o.nextSceneAfterUpdate = "LoginScreen";
                o.updateStatusText = Child(o.transform, "Status").AddComponent<TextMeshProUGUI>();
                (o.windowsUpdateOperatorSettings.serverFileListURL, o.windowsUpdateOperatorSettings.buildOperatingSystem) = ("win", OS.Windows);
                (o.macUpdateOperatorSettings.serverFileListURL, o.macUpdateOperatorSettings.buildOperatingSystem) = ("mac", OS.Mac);
            });
            StandIn.Step();

            Assert.Equal(("win", OS.Windows), (op.serverFileListURL, op.buildOperatingSystem));
            Assert.Equal("LoginScreen", SceneManager.GetActiveScene().name); // checks off: straight on
        }

        [Fact]
        public void ChangedFilesAreDownloadedToTheCacheDeletionsListedAndTheRestartHandsOverAndQuits()
        {
            Install("Advent", "old game");
            Install("old.txt", "gone");
            Install("Old/x.txt", "gone too");
            // Advent changes and Data/level.txt is new. old.txt and the Old folder are absent from
            // the list, so they belong on the deletion list.
            var fileList = "advent\tv0\nAdvent\t" + Md5("new game") + "\nData/level.txt\t" + Md5("level") + "\n";
            server.Add("fileList.txt", fileList);
            server.Add("Advent", "new game");
            server.Add("Data/level.txt", "level");

            var op = Run();

            var downloads = Path.Combine(cache, "UpdateDownloads");
            Assert.Equal("new game", File.ReadAllText(Path.Combine(downloads, "Advent")));
            Assert.Equal("level", File.ReadAllText(Path.Combine(downloads, "Data/level.txt")));
            Assert.Equal("old game", File.ReadAllText(Path.Combine(root, "Advent"))); // the patcher swaps them, not the updater
            Assert.Equal(Md5(fileList), File.ReadAllText(Path.Combine(cache, "filelistChecksum")));
            // Deletions are absolute paths under root, marked d: for folders and f: for files.
            // They are sorted ordinally, so the check does not depend on the order they were
            // written in.
            Assert.Equal(new[] { $"d:{root}/Old", $"f:{root}/Old/x.txt", $"f:{root}/old.txt" },
                File.ReadAllLines(Path.Combine(cache, "deletionList.txt")).OrderBy(l => l, StringComparer.Ordinal));
            // Two files are downloaded, so the events count 1 of 2 and then 2 of 2.
            Assert.Equal(new[] { (1, 2), (2, 2) }, downloadEvents);
            Assert.Equal("Update downloaded successfully!", op.updateStatusText.text);
            Assert.Equal("LoginScreen", op.nextSceneAfterUpdate);
            // Unlike the up-to-date case, no scene is loaded; the Restart popup waits for the
            // player instead.
            Assert.Equal("Boot", SceneManager.GetActiveScene().name);

            Assert.True(Popups.modalPopup.window.gameObject.activeSelf);
            Assert.Equal("Restart", Popups.modalPopup.buttonText.text);
            Popups.modalPopup.button.onClick.Invoke(); // a Linux build's hand-over starts no process
            Assert.True(StandIn.QuitRequested);
        }

        [Fact]
        public void RestartOnWindowsWritesTheShippedBatchAndHandsItOverToCmd()
        {
            Install("Advent", "old game");
            var fileList = "advent\tv0\nAdvent\t" + Md5("new game") + "\n";
            server.Add("fileList.txt", fileList);
            server.Add("Advent", "new game");
            // A Windows build whose patcher is update.bat gets the shipped batch text written into
            // the cache under that name.
            Run(s => (s.patcherFullExe, s.buildOperatingSystem) = ("update.bat", OS.Windows));
            // Windows' cmd, found in the working directory: logs its arguments, answers the write check with 0 (no admin)
            Install("cmd", "#!/bin/sh\necho \"$*\" >> cmd.log\necho 0\n");
            // The script named cmd must be executable to be started as a process.
            File.SetUnixFileMode(Path.Combine(root, "cmd"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            Popups.modalPopup.button.onClick.Invoke(); // Restart
            var log = Path.Combine(root, "cmd.log");
            // Two log lines are awaited, the write check's and then the hand-over's, with the wait
            // bounded at five seconds.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(log) && File.ReadAllLines(log).Length == 2, 5000));

            Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "WindowsUpdateBatch.txt")), File.ReadAllText(Path.Combine(cache, "update.bat")));
            // The hand-over passes the batch path, this process's id, the cache folder, the
            // install root, the game executable, the file list's MD5 and 9999.
            Assert.Equal($"/c {cache}/update.bat {Environment.ProcessId} {cache} {root} {root}/Advent {Md5(fileList)} 9999", File.ReadAllLines(log)[1]);
            Assert.True(StandIn.QuitRequested);
        }

        [Fact]
        public void ADownloadThatFailsItsMd5ThreeTimesIsDroppedWithTheErrorPopup()
        {
            server.Add("fileList.txt", "advent\tv0\nAdvent\t" + Md5("new game") + "\n");
            // The served Advent never matches its listed MD5.
            server.Add("Advent", "tampered");

            var op = Run();

            // Three requests for Advent show the retries, and nothing is kept in the download
            // folder.
            Assert.Equal(3, server.Requests.Count(r => r == "Advent"));
            Assert.False(File.Exists(Path.Combine(cache, "UpdateDownloads", "Advent")));
            Assert.Equal("Error detected. Update cancelled.", op.updateStatusText.text);
            Assert.StartsWith("Something went wrong during the update.", Popups.modalPopup.message.text);
            Popups.modalPopup.button.onClick.Invoke();
            Assert.True(StandIn.QuitRequested);
        }

        [Fact]
        public void ADeadVersionOffersTheReinstallLinkAndQuits()
        {
            // The settings' URLs are emptied, so the server addresses come only from pconfig.txt
            // in the install root: key:=value lines after a # line.
            Install("pconfig.txt", $"# local server\nfileListURL:={server.Url}fileList.txt\ndeadVersionListURL:={server.Url}dead.json\n");
            // The running Application.version is listed among the Windows launcher's dead
            // versions, alongside a Mac entry.
            server.Add("dead.json", "{\"windowsLauncherDeadVersions\":[\"" + Application.version + "\"],\"macGameDeadVersions\":[\"0.1\"],\"downloadLink\":\"" + server.Url + "installer\"}");

            Run(s => (s.serverFileListURL, s.serverDeadVersionListURL, s.buildOperatingSystem) = ("", "", OS.Windows));

            // A dead version stops the updater before the file list is requested.
            Assert.Equal(new[] { "dead.json" }, server.Requests);
            Assert.Equal(new UpdateOperatorDisplayStatusMessages().gameIsDeadReinstallPrompt, Popups.modalPopup.message.text);
            Assert.Equal("Reinstall", Popups.modalPopup.buttonText.text);
            Popups.modalPopup.button.onClick.Invoke();
            Assert.Equal(new[] { server.Url + "installer" }, StandIn.OpenedUrls);
            Assert.True(StandIn.QuitRequested);
        }

        [Fact]
        public void AnUnreachableServerOffersQuitOrRetryAndRetryReloadsTheScene()
        {
            // A freshly chosen free port has no listener, so the file list request cannot connect.
            var op = Run(s => s.serverFileListURL = $"http://127.0.0.1:{FileServer.FreePort()}/fileList.txt");

            var popup = Popups.modalTwoOptionPopup;
            Assert.Equal("Please check your internet connection and try again.", popup.message.text);
            Assert.Equal(("Quit", "Retry"), (popup.leftButtonText.text, popup.rightButtonText.text));
            Assert.Equal("Error detected. Update cancelled.", op.updateStatusText.text);
            var reloaded = new List<string>();
            // Retry is expected to reload the current scene, Boot, and the updater is destroyed
            // with it.
            SceneManager.sceneLoaded += (scene, mode) => reloaded.Add(scene.name);
            popup.rightButton.onClick.Invoke();
            StandIn.Step();
            Assert.Equal(new[] { "Boot" }, reloaded);
            // For a destroyed UnityEngine.Object, == null is true, which shows the reload took the
            // updater away.
            Assert.True(op == null);
            Assert.False(StandIn.QuitRequested);
        }

        [Fact]
        public void AMacV1ListWithoutAPermissionsColumnStillUpdates()
        {
            // A Mac layout: the patcher sits inside its app bundle next to an Advent.app folder.
            Install("Patcher/Patcher.app/Contents/MacOS/Patcher", "");
            Directory.CreateDirectory(Path.Combine(root, "Advent.app"));
            // In this v1 list, the executable's line carries extra columns ending in 755, while
            // the data file's line has only a path and a hash.
            server.Add("fileList.txt", "advent\tv1.0\nAdvent.app/Contents/MacOS/Advent\t" + Md5("exe") + "\t?\t755\n" +
                                       "Advent.app/Contents/Resources/data.txt\t" + Md5("data") + "\n");
            server.Add("Advent.app/Contents/MacOS/Advent", "exe");
            server.Add("Advent.app/Contents/Resources/data.txt", "data");

            // the settings this platform reads describe a Mac build here; its write check runs bash in the temp install folder
            var op = Run(s => s.buildOperatingSystem = OS.Mac);

            Assert.Equal("Update downloaded successfully!", op.updateStatusText.text);
            // Only the line with a permissions column reaches permissionsList.txt, written as
            // mode:path.
            Assert.Equal("755:Advent.app/Contents/MacOS/Advent\n", File.ReadAllText(Path.Combine(cache, "permissionsList.txt")));
            Assert.Equal("data", File.ReadAllText(Path.Combine(cache, "UpdateDownloads/Advent.app/Contents/Resources/data.txt")));
        }

        [Fact]
        public void LeavingTheSceneMidUpdateStopsTheWorkerWithoutAbort()
        {
            Install("Advent", "game");
            server.Add("fileList.txt", "advent\tv0\nAdvent\t" + Md5("game") + "\n");
            // Updater is used rather than Run, so the worker is still alive when the object is
            // destroyed.
            var op = Updater();
            StandIn.Step();
            var worker = Get<Thread>(op, "updatingThread");
            // The worker sets this status message; the test spins up to five seconds for it.
            Assert.True(SpinWait.SpinUntil(() => Get<string>(op, "currentStatusMessage") == "Everything is up to date!", 5000));

            UnityEngine.Object.Destroy(op.gameObject); // the worker now sleeps 2 s before it reports
            StandIn.Step();

            // The worker must end within one second, inside its 2 s wait. The log must not show
            // PlatformNotSupportedException, which Thread.Abort raises on current .NET.
            Assert.True(worker.Join(1000));
            Assert.DoesNotContain(StandIn.Log, l => l.Contains("PlatformNotSupportedException"));
        }
    }
}
