/*
 * Sets up one patch run for the tests: a temp root with a game folder and a server folder, and an
 * HttpListener on a loopback port that serves the server folder's files. Start builds the patcher
 * scene in the game folder and records each event it raises in raised. RunUntil drives EngineLoop
 * frames, which Start and Update both use. Archive writes patch zips into the server folder.
 * Dispose undoes the process-wide state: it destroys the patcher, restores the working directory,
 * stops the listener and deletes the root. The working directory, the engine's object list and the
 * active scene are shared by the whole process, which is why the assembly turns off test
 * parallelization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using MGPatcherClient.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MGPatcherClient.Tests
{
    /// <summary>
    /// A temp game folder, a patch server folder served on a free port of 127.0.0.1, and the
    /// patcher scene built as the start program builds it.
    /// </summary>
    sealed class PatchSetup : IDisposable
    {
        /// <summary>
        /// game and server are sibling folders under one temp root. url ends in a slash, as
        /// HttpListener prefixes must.
        /// </summary>
        public readonly string game, server, url;
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Captured at construction so that Dispose can restore it after Start has changed the
        /// process-wide working directory.
        /// </summary>
        readonly string oldDirectory = Directory.GetCurrentDirectory();
        public GameObject patcher;
        public ProgressPatch progress;
        public MGPatcherControllVersion controll;
        public MGPatcherUpdater updater;
        public Text status, version, error;
        /// <summary>
        /// Event names in the order they were raised. Some tests compare them as exact lists.
        /// </summary>
        public readonly List<string> raised = new List<string>();

        public PatchSetup(string versions)
        {
            string root = Directory.CreateTempSubdirectory("mgpatcher").FullName;
            game = Directory.CreateDirectory(Path.Combine(root, "game")).FullName;
            server = Directory.CreateDirectory(Path.Combine(root, "server")).FullName;
            // The versions string is stored as written. One test passes "" and then overwrites the
            // file with CreateVersionFile.
            File.WriteAllText(Path.Combine(server, "version"), versions);
            url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(Serve);
        }

        public static int FreePort()
        {
            // Port 0 lets the OS pick a free port. The probe is stopped again so that the listener
            // can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose stops the listener, which ends this thread.
                try { context = listener.GetContext(); } catch { return; }
                // Maps the request path onto the server folder, for example /My_Game_1_0_1_1.zip
                // to server/My_Game_1_0_1_1.zip.
                string file = Path.Combine(server, context.Request.Url.AbsolutePath.TrimStart('/'));
                if (File.Exists(file))
                {
                    byte[] body = File.ReadAllBytes(file);
                    context.Response.ContentLength64 = body.Length;
                    if (context.Request.HttpMethod != "HEAD") context.Response.OutputStream.Write(body);
                }
                else context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }

        /// <summary>
        /// Builds the scene in the game folder, sets what the settings asset would and runs frames
        /// until the version check is over.
        /// </summary>
        public void Start(string currentVersion, bool directUpdate = false, int language = 0, bool separateProgram = false)
        {
            // Must come first: Application.dataPath and the patcher's relative paths resolve from
            // the working directory.
            Directory.SetCurrentDirectory(game);
            patcher = new GameObject("Patcher");
            progress = patcher.AddComponent<ProgressPatch>();
            progress.statusUpdateText = status = new GameObject().AddComponent<Text>();
            progress.versionText = version = new GameObject().AddComponent<Text>();
            progress.errorText = error = new GameObject().AddComponent<Text>();
            progress.languageMenu = new GameObject().AddComponent<Dropdown>();
            progress.languageMenu.value = language;
            // Setting the dropdown value raises nothing, so the language is applied by this
            // explicit call.
            progress.OnChangeLanguage(language);
            controll = patcher.AddComponent<MGPatcherControllVersion>();
            controll.isSeparateProgram = separateProgram;
            // These fields are set after Awake but before the first frame, where EngineLoop calls
            // Start, so Start sees them.
            controll.currentVersion = currentVersion;
            controll.versionUrl = controll.patchesUrl = url;
            controll.gameName = "My Game";
            controll.directUpdate = directUpdate;
            // Checked by the Play test, which expects build index 3 to become the active scene.
            controll.indexStartScene = 3;
            updater = patcher.AddComponent<MGPatcherUpdater>();
            // AddComponent has already filled the UnityEvent fields, so these listeners are not
            // added to null.
            controll.ServerAvailable.AddListener(() => raised.Add("ServerAvailable"));
            controll.ServerNotAvailable.AddListener(() => raised.Add("ServerNotAvailable"));
            controll.UpgradeRequired.AddListener(() => raised.Add("UpgradeRequired"));
            controll.UpgradeNotRequired.AddListener(() => raised.Add("UpgradeNotRequired"));
            updater.UpdateDone.AddListener(() => raised.Add("UpdateDone"));
            updater.Error.AddListener(() => raised.Add("Error"));
            // Returns on whichever of the three outcomes ends the version check.
            RunUntil(() => raised.Contains("UpgradeRequired") || raised.Contains("UpgradeNotRequired") || raised.Contains("ServerNotAvailable"));
        }

        /// <summary>
        /// Clicks Update, starts the given coroutine, and runs frames until the update is done or an error is shown.
        /// </summary>
        public void Update(IEnumerator alongside = null)
        {
            progress.OnClickUpdate();
            if (alongside != null) updater.StartCoroutine(alongside);
            // Stops on UpdateDone or on any non-empty error text, whichever comes first.
            RunUntil(() => raised.Contains("UpdateDone") || !string.IsNullOrEmpty(error.text));
        }

        public void RunUntil(Func<bool> done)
        {
            // Each run has a 20-second deadline. The failure message carries the last status text.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out; status: " + status.text);
                EngineLoop.RunFrame();
                // Lets the background download tasks progress between frames.
                Thread.Sleep(2);
            }
            // Runs one more frame after the condition holds, as the start program does, before the
            // caller asserts.
            EngineLoop.RunFrame();
        }

        public void Archive(string name, string conf, params (string name, byte[] data)[] entries)
        {
            // conf.txt is the first entry. Entry names are stored as given, so "../outside.bin"
            // goes in unchanged.
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(Path.Combine(server, name))))
            {
                zip.PutNextEntry(new ZipEntry("conf.txt"));
                zip.Write(System.Text.Encoding.UTF8.GetBytes(conf));
                foreach (var entry in entries)
                {
                    zip.PutNextEntry(new ZipEntry(entry.name));
                    zip.Write(entry.data);
                }
            }
        }

        /// <summary>
        /// Lower-case hex, the form GetMD5HashFromFile returns.
        /// </summary>
        public static string MD5Of(byte[] data) { return Convert.ToHexStringLower(MD5.HashData(data)); }

        public string GameFile(string name) { return Path.Combine(game, name); }

        public void Dispose()
        {
            // The patcher may already be destroyed, for example by Play, in which case it converts
            // to false and is skipped.
            if (patcher) UnityEngine.Object.DestroyImmediate(patcher);
            Directory.SetCurrentDirectory(oldDirectory);
            listener.Stop();
            Directory.Delete(Path.GetDirectoryName(game), true);
        }
    }
}
