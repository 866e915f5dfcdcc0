/*
 * Runs the whole patcher through PatchSetup against a local server, and once through the
 * PatcherHost program. The shared fixture is one delta case: original is 20000 'A' bytes, and the
 * delta copies block 0 and then writes "NEW". rebuilt is therefore the first 16 * 1024 bytes plus
 * "NEW", which matches only if the patcher's block size is 16 * 1024. Other tests cover the
 * version check, language, Play, bad entries, a file held open, and helpers in MGUtils and the
 * certificate callbacks.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Threading;
using MGPatcherClient.Core;
using UnityEngine.SceneManagement;
using Xunit;

namespace MGPatcherClient.Tests
{
    public class PatcherTests
    {
        /// <summary>
        /// Longer than one block, so 'C' 0 yields only the first 16384 bytes. Adding 'L' 3 "NEW"
        /// makes 16387 bytes, which is rebuilt.
        /// </summary>
        static readonly byte[] original = Enumerable.Repeat((byte)'A', 20000).ToArray();
        static readonly byte[] rebuilt = original.Take(16 * 1024).Concat("NEW"u8.ToArray()).ToArray();
        // Copy block 0 of the original, then insert "NEW".
        static readonly byte[] delta = new byte[] { (byte)'C', 0, 0, 0, 0, (byte)'L', 3, 0, 0, 0 }.Concat("NEW"u8.ToArray()).ToArray();
        static readonly byte[] level = "level one"u8.ToArray();

        /// <summary>
        /// One conf line. From the BadEntry cases, oldMD5 is checked against data.bin before
        /// patching and newMD5 against the result.
        /// </summary>
        static string Modified(byte[] oldData, byte[] newData)
        {
            return "Modified|data.bin|" + PatchSetup.MD5Of(oldData) + "|" + PatchSetup.MD5Of(newData) + "\n";
        }

        /// <summary>
        /// Expects the versions after the current one: 1.0 gives "1.1 1.2"; 1.2 is the latest, so
        /// the list is empty; "start_version" gives all three.
        /// </summary>
        [Theory]
        [InlineData("1.0", "1.1 1.2", "Update required", "UpgradeRequired")]
        [InlineData("1.2", "", "Update not required", "UpgradeNotRequired")]
        [InlineData("start_version", "1.0 1.1 1.2", "Update required", "UpgradeRequired")]
        public void VersionCheckReadsTheListThatCreateVersionFileWrites(string current, string versions, string status, string raised)
        {
            using PatchSetup setup = new PatchSetup("");
            MGVersionControll.CreateVersionFile(setup.server, new[] { "1.0", "1.1", "1.2" });
            setup.Start(current);
            Assert.Equal(versions, string.Join(" ", setup.controll.Versions));
            Assert.Equal(status, setup.status.text);
            // The text shows the current version and then the latest version.
            Assert.Equal("Version " + current + "/1.2", setup.version.text);
            // Sorted, because the test does not pin the order of ServerAvailable and the upgrade
            // event.
            Assert.Equal(new[] { "ServerAvailable", raised }, setup.raised.OrderBy(e => e));
        }

        [Fact]
        public void UpdateAppliesOneArchiveAVersion()
        {
            using PatchSetup setup = new PatchSetup("1.0&1.1&1.2");
            File.WriteAllText(setup.GameFile("readme.txt"), "old");
            File.WriteAllBytes(setup.GameFile("data.bin"), original);
            // conf.txt written with backslashes and Windows line ends.
            setup.Archive("My_Game_1_0_1_1.zip", "Added|maps\\level1.txt|" + PatchSetup.MD5Of(level) + "\r\nRemoved|readme.txt\r\n", ("maps/level1.txt", level));
            setup.Archive("My_Game_1_1_1_2.zip", Modified(original, rebuilt), ("data.bin", delta));
            setup.Start("1.0");
            setup.Update();
            Assert.Equal(level, File.ReadAllBytes(setup.GameFile("maps/level1.txt")));
            Assert.False(File.Exists(setup.GameFile("readme.txt")));
            Assert.Equal(rebuilt, File.ReadAllBytes(setup.GameFile("data.bin")));
            // The expected text includes a trailing space.
            Assert.Equal("Update done ", setup.status.text);
            Assert.Equal("Version 1.2/1.2", setup.version.text);
            // Downloaded archives must not be left in the game folder.
            Assert.Empty(Directory.GetFiles(setup.game, "*.zip"));
            Assert.Contains("UpdateDone", setup.raised);
        }

        [Fact]
        public void DirectUpdateAppliesOneArchiveAndTheStandalonePatcherSavesTheLastVersion()
        {
            using PatchSetup setup = new PatchSetup("1.0&1.1&1.2");
            File.WriteAllText(setup.GameFile("CurrentVersion"), "1.0");
            File.WriteAllBytes(setup.GameFile("data.bin"), original);
            setup.Archive("My_Game_1_0_1_2.zip", Modified(original, rebuilt), ("data.bin", delta));
            // No current version is given, so the version comes from the CurrentVersion file. With
            // directUpdate, only the 1_0_1_2 archive exists on the server.
            setup.Start(null, directUpdate: true, separateProgram: true);
            setup.Update();
            Assert.Equal(rebuilt, File.ReadAllBytes(setup.GameFile("data.bin")));
            Assert.Equal("1.2", File.ReadAllText(setup.GameFile("CurrentVersion")));
            Assert.Contains("UpdateDone", setup.raised);
        }

        /// <summary>
        /// In a process of its own, through the start program, so that the archive counter starts
        /// at 0. The second archive fails, so the version saved is the one after the first.
        /// </summary>
        [Fact]
        public void StandalonePatcherReadsTheCurrentVersionFileAndSavesAfterEachArchive()
        {
            using PatchSetup setup = new PatchSetup("1.0&1.1&1.2&1.3");
            File.WriteAllText(setup.GameFile("CurrentVersion"), "1.1");
            File.WriteAllBytes(setup.GameFile("data.bin"), original);
            setup.Archive("My_Game_1_1_1_2.zip", Modified(original, rebuilt), ("data.bin", delta));
            setup.Archive("My_Game_1_2_1_3.zip", Modified(original, rebuilt), ("data.bin", delta));
            // root/server/../host is root/host, so Dispose deletes it along with the rest of the
            // root. Parent of Resources is host.
            string host = Directory.CreateDirectory(Path.Combine(setup.server, "..", "host", "Resources")).Parent.FullName;
            // Copies the test output, which includes PatcherHost.dll and its dependencies.
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory)) File.Copy(file, Path.Combine(host, Path.GetFileName(file)));
            // Resources.Load reads this file from the host's base directory: the class name on the
            // first line, then "field: value" lines.
            File.WriteAllText(Path.Combine(host, "Resources", "MGPatcherData.asset"), "MGPatcherClient.Core.Data.MGPatcherData\nversionUrl: " + setup.url + "\npatchesUrl: " + setup.url + "\ngameName: My Game\nformatPatchName: .zip\n");
            ProcessStartInfo start = new ProcessStartInfo("dotnet", new[] { Path.Combine(host, "PatcherHost.dll"), setup.game, "0", "standalone" }) { RedirectStandardOutput = true };
            using Process process = Process.Start(start);
            // Completes when the process closes its output. If that takes more than 60 seconds,
            // Result throws and the test fails.
            string output = process.StandardOutput.ReadToEndAsync().WaitAsync(TimeSpan.FromSeconds(60)).Result;
            // The program prints "error: " and the error text. After the first archive, data.bin
            // is already rebuilt, so the second archive's old MD5, which is that of original, no
            // longer matches.
            Assert.Contains("error: ERROR: Invalid patch file", output);
            Assert.Equal("1.2", File.ReadAllText(setup.GameFile("CurrentVersion")));
        }

        [Fact]
        public void PlayLoadsTheStartSceneAndRemovesThePatcher()
        {
            using PatchSetup setup = new PatchSetup("1.0");
            setup.Start("1.0");
            setup.progress.OnClickPlay();
            Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
            // A destroyed object converts to false.
            Assert.False(setup.patcher);
        }

        [Fact]
        public void TextsComeInTheLanguageChosenInTheDropdown()
        {
            using PatchSetup setup = new PatchSetup("1.0&1.1");
            setup.Start("1.0", language: 1);
            Assert.Equal("Требуется обновление", setup.status.text);
            Assert.Equal("Версия 1.0/1.1", setup.version.text);
        }

        [Fact]
        public void MissingVersionListShowsTheErrorAndRaisesServerNotAvailable()
        {
            using PatchSetup setup = new PatchSetup("1.0");
            // The version request now gets a 404.
            File.Delete(Path.Combine(setup.server, "version"));
            setup.Start("1.0");
            Assert.StartsWith("ERROR: Can't download version", setup.error.text);
            Assert.Equal(new[] { "ServerNotAvailable" }, setup.raised);
        }

        [Theory]
        [InlineData("old MD5 differs", "ERROR: Invalid patch file")]
        [InlineData("new MD5 differs", "ERROR: Program broke game")]
        [InlineData("path leaves the game folder", "ERROR: Invalid patch file")]
        [InlineData("archive missing on the server", "ERROR: System.Net.WebException")]
        public void BadEntryStopsThePatchWithItsError(string fault, string error)
        {
            using PatchSetup setup = new PatchSetup("1.0&1.1");
            File.WriteAllBytes(setup.GameFile("data.bin"), original);
            string conf = fault == "old MD5 differs" ? Modified(rebuilt, rebuilt)
                : fault == "new MD5 differs" ? Modified(original, original)
                : "Added|..\\outside.bin|" + PatchSetup.MD5Of(level) + "\n";
            // Both entries go into every archive.
            setup.Archive("My_Game_1_0_1_1.zip", conf, ("data.bin", delta), ("../outside.bin", level));
            if (fault == "archive missing on the server") File.Delete(Path.Combine(setup.server, "My_Game_1_0_1_1.zip"));
            setup.Start("1.0");
            setup.Update();
            Assert.StartsWith(error, setup.error.text);
            Assert.DoesNotContain("UpdateDone", setup.raised);
            // Only the failed download raises Error. The other cases just show their error text.
            Assert.Equal(fault == "archive missing on the server", setup.raised.Contains("Error"));
            // outside.bin must not appear in the temp root, one level above the game folder.
            Assert.False(File.Exists(Path.Combine(setup.game, "..", "outside.bin")));
            // A failed old-MD5 check must leave data.bin untouched.
            if (fault == "old MD5 differs") Assert.Equal(original, File.ReadAllBytes(setup.GameFile("data.bin")));
        }

        [Fact]
        public void FileHeldOpenIsPatchedOnceTheUpdaterSceneIsLoaded()
        {
            using PatchSetup setup = new PatchSetup("1.0&1.1");
            File.WriteAllBytes(setup.GameFile("data.bin"), original);
            setup.Archive("My_Game_1_0_1_1.zip", Modified(original, rebuilt), ("data.bin", delta));
            // The active scene is process-wide, so it is reset to build index 0 before this run.
            SceneManager.LoadScene(0);
            setup.Start("1.0");
            // Opened with ReadWrite sharing and kept open, as a running game would hold it.
            FileStream held = new FileStream(setup.GameFile("data.bin"), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            // The coroutine runs on the updater, one step per frame, next to the patch.
            setup.Update(ReleaseWhenRequested(held, "My_Game_1_0_1_1.zip"));
            Assert.Equal("UpdaterPatcherScene", SceneManager.GetActiveScene().name);
            Assert.Equal(rebuilt, File.ReadAllBytes(setup.GameFile("data.bin")));
            Assert.Contains("UpdateDone", setup.raised);
        }

        /// <summary>
        /// As the game would on the updater scene: lets the file go once the patcher asks for the
        /// scene. The archive is written and the patch started in the frame before this step.
        /// </summary>
        static IEnumerator ReleaseWhenRequested(FileStream held, string archive)
        {
            while (!File.Exists(archive)) yield return null;
            // Blocks this frame for up to 10 seconds until the flag is set. The file is released
            // either way.
            SpinWait.SpinUntil(() => MGPatcherUpdater.instance.loadUpdaterPatcherScene, 10000);
            // Releasing the handle lets the patch write data.bin.
            held.Dispose();
        }

        [Fact]
        public void PathCombineJoinsWithOneSlashAndSizesReadAsUnits()
        {
            // Makes the size format use a dot, as in "1.50".
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal("http://h/p/a.zip", MGUtils.PathCombine("http://h/p", "a.zip"));
            Assert.Equal("http://h/p/a.zip", MGUtils.PathCombine("http://h/p/", "/a.zip"));
            Assert.Equal("a.zip", MGUtils.PathCombine("", "a.zip"));
            Assert.Equal("0.00 B", MGUtils.HumanReadableSizeFormat(0));
            // 1536 / 1024 = 1.5, shown with two decimals.
            Assert.Equal("1.50 KB", MGUtils.HumanReadableSizeFormat(1536));
            Assert.Equal("3.00 MB", MGUtils.HumanReadableSizeFormat(3 * 1024 * 1024));
        }

        [Fact]
        public void CertificatesPassOnlyWithoutErrors()
        {
            // Created with new rather than AddComponent, so neither has Awake run or a game
            // object.
            MGPatcherControllVersion controll = new MGPatcherControllVersion();
            MGPatcherUpdater updater = new MGPatcherUpdater();
            // Only SslPolicyErrors.None is expected to pass. Each error case must return false.
            Assert.True(controll.MyRemoteCertificateValidationCallback(null, null, null, SslPolicyErrors.None));
            Assert.False(controll.MyRemoteCertificateValidationCallback(null, null, null, SslPolicyErrors.RemoteCertificateNameMismatch));
            Assert.False(controll.MyRemoteCertificateValidationCallback(null, null, null, SslPolicyErrors.RemoteCertificateNotAvailable));
            Assert.True(updater.MyRemoteCertificateValidationCallback(null, null, null, SslPolicyErrors.None));
            Assert.False(updater.MyRemoteCertificateValidationCallback(null, null, null, SslPolicyErrors.RemoteCertificateNameMismatch));
        }
    }
}
