/*
 * Applies a queue of patch archives to an application folder on a background thread, one archive
 * at a time from the front of the list. Each archive holds a conf.txt manifest whose entries mark
 * a file as removed, added or modified. Added files are extracted whole. A modified file is
 * rebuilt from a delta against the existing file, once that file's MD5 matches the expected old
 * hash. After writing, added and modified files are checked against a new MD5, and a mismatch, a
 * path outside the folder or an exception stops the run. The static indexPatch picks the version
 * saved after each archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using RsyncNet.Delta;
using UnityEngine;

namespace MGPatcherClient.Core
{
    public class MGPatcher
    {
        static ClientLanguages.Languages language = ClientLanguages.Languages.English;

        /// <summary>
        /// Returns at once; the callback is then invoked from the worker thread, and the patches
        /// list is emptied from the front as archives complete.
        /// </summary>
        public static void Patch(List<string> patches, string appFolder, Action<string, float> callback)
        {
            language = ProgressPatch.instance.language;
            Thread patchProc = new Thread(() => PatchProcess(patches, appFolder, callback));
            patchProc.Start();            
        }

        /// <summary>
        /// Both paths are made absolute and the root gets a trailing separator, so with folder
        /// C:\Game the path C:\GameOther\x.dll is rejected while C:\Game\Data\x.dll passes; an
        /// empty folder means the current directory, and case is ignored.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Counts archives finished across all runs; it is static, so it is not reset when Patch is
        /// called again.
        /// </summary>
        static int indexPatch = 0;
        private static void PatchProcess(List<string> patches, string appFolder, Action<string, float> callback)
        {
            try
            {     
                // Each call handles only the first archive in the list; the rest are reached by
                // the recursion at the end.
                using (FileStream fs = new FileStream(Path.Combine(appFolder, patches[0]), FileMode.Open, FileAccess.Read))
                {
                    callback.Invoke(ClientLanguages.LanguageControll.language.Open + patches[0] + "...", 0.0f);
                    // Set before the archive is opened, because it is a library-wide default used
                    // when decoding entry names.
                    ZipConstants.DefaultCodePage = 0;
                    using (ZipFile zf = new ZipFile(fs))
                    {
                        List<MGFileEntry.FileEntry> entries = MGFileEntry.ParsePatchInfo(MGExtractFile.ExtractData(zf, "conf.txt"));
                        for (int i = 0; i < entries.Count; i++)
                        {
                            // Fraction done by entry index. For example, with 4 entries, entry 2
                            // gives 0.5.
                            float entryProgress = 1.0f / entries.Count * i;
                            MGFileEntry.FileEntry entry = entries[i];
                            string appFile = Path.Combine(appFolder, entry.filename);
                            // A manifest name that resolves outside appFolder aborts the whole
                            // run; returning here skips removing the archive, so PatchDone is
                            // never set.
                            if (!IsInsideFolder(appFolder, appFile))
                            {
                                ProgressPatch.instance.ErrorText(ClientLanguages.LanguageControll.language.InvalidPatchFile + entry.filename);
                                return;
                            }
                            // The type checks are separate ifs, and the hash check further down
                            // also runs for Added and Modified entries.
                            if (entry.entryType == MGFileEntry.FileEntry.EntryType.Removed)
                            {
                                callback.Invoke(ClientLanguages.LanguageControll.language.Removing + entry.filename + "...", entryProgress);

                                if (File.Exists(appFile)) File.Delete(appFile);

                            }
                            if (entry.entryType == MGFileEntry.FileEntry.EntryType.Added)
                            {
                                callback.Invoke(ClientLanguages.LanguageControll.language.Add + entry.filename + "...", entryProgress);
                                // The extraction callback reports the fraction done of this one
                                // file, not of the archive.
                                MGExtractFile.ExtractFile(zf, entry.filename, appFile, (progress) =>
                                {
                                    callback.Invoke(ClientLanguages.LanguageControll.language.ExtractFile + entry.filename + "...", progress);
                                });
                            }
                            if (entry.entryType == MGFileEntry.FileEntry.EntryType.Modified)
                            {
                                // Check original file MD5 hash   
                                string oldMD5 = MGFileEntry.GetMD5HashFromFile(appFile);
                                // Any difference from the expected pre-patch hash aborts the run
                                // before the file is touched.
                                if (entry.oldMD5 != oldMD5)
                                {
                                    ProgressPatch.instance.ErrorText(ClientLanguages.LanguageControll.language.InvalidPatchFile + appFile);                                                                        
                                    return;
                                }
                                // extract to temp file
                                string tmpFile = Path.GetTempFileName();
                                try
                                {
                                    using (var originalStream = File.Open(appFile, FileMode.Open))
                                    {
                                        using (FileStream tfs = File.Open(tmpFile, FileMode.Create))
                                        {
                                            // Rebuilds the new file into the temp file from the
                                            // delta stream in the archive, using the original file
                                            // as the basis, with 16 KiB blocks.
                                            DeltaStreamer ds = new DeltaStreamer(16 * 1024);
                                            using (Stream es = MGExtractFile.ExtractStream(zf, entry.filename)) ds.Receive(es, originalStream, tfs);
                                        }
                                    }
                                }
                                catch
                                {                                   
                                    // If the first attempt throws, the updater is asked to switch
                                    // to UpdaterPatcherScene, and this thread spins until that
                                    // scene is reported as current, then retries with the original
                                    // file opened for shared read and write.
                                    MGPatcherUpdater.instance.loadUpdaterPatcherScene = true;
                                    while (MGPatcherUpdater.instance.currentSceneName != "UpdaterPatcherScene")
                                    {

                                    }

                                    using (FileStream originalStream = new FileStream(appFile, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                                    {
                                        using (FileStream tfs = File.Open(tmpFile, FileMode.Create))
                                        {
                                            DeltaStreamer ds = new DeltaStreamer(16 * 1024);
                                            using (Stream es = MGExtractFile.ExtractStream(zf, entry.filename)) ds.Receive(es, originalStream, tfs);                                            
                                        }
                                    }
                                }
                                // The temp file replaces the original only after the delta has
                                // been fully written to it.
                                callback.Invoke(ClientLanguages.LanguageControll.language.Modifing + entry.filename + "...", entryProgress);
                                // rewrite file 
                                File.Copy(tmpFile, appFile, true);
                                //delete temp file
                                File.Delete(tmpFile);
                            }
                            if (entry.entryType == MGFileEntry.FileEntry.EntryType.Added || entry.entryType == MGFileEntry.FileEntry.EntryType.Modified)
                            {
                                // check thefile's hash sum
                                callback.Invoke(ClientLanguages.LanguageControll.language.Checking + entry.filename + "...", entryProgress);
                                string newMD5 = MGFileEntry.GetMD5HashFromFile(appFile);
                                // A mismatch after writing means the installed file is now wrong,
                                // so the run stops with a broken-client message.
                                if (entry.newMD5 != newMD5)
                                {
                                    ProgressPatch.instance.ErrorText(ClientLanguages.LanguageControll.language.PatcherBrokeClient + appFile);
                                    return;                                   
                                }
                            }
                        }
                    }
                }
                // Only the standalone patcher persists the version, once per archive, so a later
                // run starts after the last completed archive. The patches list must follow the
                // order of Versions; a direct update's one archive brings the last version.
                if (MGPatcherControllVersion.instance.isSeparateProgram) MGPatcherControllVersion.instance.SaveLastVersion(MGPatcherControllVersion.instance.Versions[MGPatcherControllVersion.instance.directUpdate ? MGPatcherControllVersion.instance.Versions.Length - 1 : indexPatch]);
                // Advances after every archive, even when no version is saved.
                indexPatch++;
            }
            catch (Exception ex)
            {
                // Any exception ends the run without removing the archive or setting PatchDone.
                Debug.LogError(ex);
                ProgressPatch.instance.ErrorText(ex);                
                return;
            }
            patches.RemoveAt(0);
            // Recursion on the same thread processes the next archive; with three archives the
            // call depth reaches three.
            if (patches.Count != 0) PatchProcess(patches, appFolder, callback); else
            {                
                // Progress reaches 1.0 and PatchDone is set for MGPatcherUpdater only after the
                // last archive.
                callback.Invoke(ClientLanguages.LanguageControll.language.UpdateDone, 1.0f);
                MGPatcherUpdater.instance.PatchDone = true;
            }
        }
    }
}
