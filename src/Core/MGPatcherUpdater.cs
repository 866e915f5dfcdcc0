/*
 * Downloads the patch archives listed by MGPatcherControllVersion, hands them to MGPatcher.Patch,
 * and cleans up once PatchDone is set. StartUpdate builds names and URLs, then UpdateProcess runs
 * DownloadFile as a second coroutine and polls downloadDone before patching. Status and progress
 * reach ProgressPatch through callbacks, and failures go to ProgressPatch.ErrorText and the Error
 * event. Update later sets the version label, deletes the archives and raises UpdateDone.
 */
namespace MGPatcherClient.Core
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using System;
    using UnityEngine.UI;
    using System.IO;
    using ICSharpCode.SharpZipLib.Zip;

    /// <summary>
    /// Класс оснавного патчера
    /// </summary>
    [System.Serializable]
    [RequireComponent(typeof(MGPatcherControllVersion))]
    public class MGPatcherUpdater : UnityEngine.MonoBehaviour
    {
        private static MGPatcherUpdater _instance;

        public static MGPatcherUpdater instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Сервер доступен и текущая версия не является последней.
        /// </summary>
        [System.Serializable]
        public class Server_Available : UnityEngine.Events.UnityEvent { } 
        /// <summary>
        /// Действие когда сервер НЕ доступен.
        /// </summary>
        [System.Serializable]
        public class Server_Not_Available : UnityEngine.Events.UnityEvent { }
        /// <summary>
        /// Действие происходит в момент загрузки файла.
        /// </summary>
        [System.Serializable]
        public class Download_Process : UnityEngine.Events.UnityEvent { }
        /// <summary>
        /// Действие, когда обновление закончено.
        /// </summary>
        [System.Serializable]
        public class Update_Done : UnityEngine.Events.UnityEvent { }
        /// <summary>
        /// Действие, когда произошла ошибка
        /// </summary>
        [System.Serializable]
        public class Error_ : UnityEngine.Events.UnityEvent { }

        /// <summary>
        /// Of these Inspector events, this class itself invokes only Error, on a failed download,
        /// and UpdateDone, after cleanup.
        /// </summary>
        public Server_Available ServerAvailable;
        public Server_Not_Available ServerNotAvailable;
        public Download_Process DownloadProcess;
        public Update_Done UpdateDone;
        public Error_ Error;

        /// <summary>
        /// Filled together by InitUrls with matching indexes: patches[i] is a file name and urls[i]
        /// is patchesUrl joined with it.
        /// </summary>
        string[] urls, patches;
        /// <summary>
        /// Set by DownloadFile when its list is empty and waited on by UpdateProcess; this class
        /// only ever sets it true.
        /// </summary>
        bool downloadDone = false;
        bool isStartPatch = false;
        /// <summary>
        /// Nothing here sets it true; Update reacts when it becomes true by clearing it and running
        /// the post-patch steps.
        /// </summary>
        public bool PatchDone { get; set; }

        /// <summary>
        /// Registers the singleton and installs the certificate check for all System.Net requests,
        /// including the HttpWebRequest calls in DownloadFile.
        /// </summary>
        private void Awake()
        {
            _instance = this;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = MyRemoteCertificateValidationCallback;

        }

        public bool MyRemoteCertificateValidationCallback(System.Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Accept the certificate only when the platform reports no errors for it.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Names are gameName with spaces as underscores, then "_from_to" with dots as underscores,
        /// then formatPatchName; e.g. "My Game", 1.0 to 1.2 and ".zip" give "My_Game_1_0_1_2.zip".
        /// formatPatchName becomes part of the format string, so braces in it act as placeholders.
        /// </summary>
        private void InitUrls()
        {
            string currVer = MGPatcherControllVersion.instance.currentVersion;
            // Direct mode needs one archive going straight from the current version to the last
            // entry of Versions.
            if (MGPatcherControllVersion.instance.directUpdate)
            {
                urls = new string[1];
                patches = new string[1];
                    string patchName = MGPatcherControllVersion.instance.gameName.Replace(' ', '_') + string.Format("_{0}_{1}" + MGPatcherControllVersion.instance.formatPatchName, currVer.Replace('.', '_'), MGPatcherControllVersion.instance.Versions[MGPatcherControllVersion.instance.Versions.Length - 1].Replace('.', '_'));
                    patches[0] = patchName;
                    urls[0] = MGUtils.PathCombine(MGPatcherControllVersion.instance.patchesUrl, patchName);
            }
            else
            {
                urls = new string[MGPatcherControllVersion.instance.Versions.Length];
                patches = new string[urls.Length];
                for (int i = 0; i < urls.Length; i++)
                {
                    string patchName = MGPatcherControllVersion.instance.gameName.Replace(' ', '_') + string.Format("_{0}_{1}" + MGPatcherControllVersion.instance.formatPatchName, currVer.Replace('.', '_'), MGPatcherControllVersion.instance.Versions[i].Replace('.', '_'));
                    patches[i] = patchName;
                    urls[i] = MGUtils.PathCombine(MGPatcherControllVersion.instance.patchesUrl, patchName);
                    // Each step starts where the last ended: current 1.0 with Versions [1.1, 1.2]
                    // yields names ending 1_0_1_1 and 1_1_1_2.
                    currVer = MGPatcherControllVersion.instance.Versions[i];
                }
            }

        }
        public void StartUpdate()
        {
            Caching.ClearCache();
            InitUrls();
            StartCoroutine(UpdateProcess());
        }
        /// <summary>
        /// Takes URLs from the end of the list, saves each into PATH under its URL's last segment,
        /// and removes it once saved. A HEAD request decides the path: a known size uses WWW with
        /// real progress, and an unknown size streams through HttpWebRequest.
        /// </summary>
        private IEnumerator DownloadFile(List<string> urls, Action<string, float> callback)
        {
            while(urls.Count != 0)
            {
                // Stays -1 when the HEAD request throws, as the catch swallows everything, and
                // also when the server sends no Content-Length.
                long file_size = -1;

                try
                {
                    var req = System.Net.WebRequest.Create(urls[urls.Count - 1]) as System.Net.HttpWebRequest;
                    req.Method = "HEAD";
                    using (var resp = req.GetResponse())
                        file_size = resp.ContentLength;
                }
                catch
                {
                }

                if (file_size != -1)
                {
                    WWW downloadFile = new WWW(urls[urls.Count - 1]);
                    while (!downloadFile.isDone)
                    {
                        // Shows total/received, with received estimated as total times progress:
                        // 10485760 bytes at 0.5 shows "[10.00 MB/5.00 MB] ".
                        callback.Invoke(MGPatcherClient.ClientLanguages.LanguageControll.language.DownloadingFile + "[" + MGUtils.HumanReadableSizeFormat(file_size) + "/" + MGUtils.HumanReadableSizeFormat((long)(file_size * downloadFile.progress)) + "] ", downloadFile.progress);
                        yield return null;
                    }

                    // A WWW error ends the coroutine with URLs still in the list and downloadDone
                    // left false.
                    if (!string.IsNullOrEmpty(downloadFile.error))
                    {
                        ProgressPatch.instance.ErrorText(downloadFile.error);
                        Error.Invoke();
                        yield break;
                    }
                    if (downloadFile.isDone)
                    {
                        Debug.Log(MGPatcherControllVersion.instance.PATH);
                        File.WriteAllBytes(MGUtils.PathCombine(MGPatcherControllVersion.instance.PATH, Path.GetFileName(urls[urls.Count - 1])), downloadFile.bytes);
                        urls.RemoveAt(urls.Count - 1);
                        if (urls.Count == 0)
                        {
                            downloadDone = true;
                            break;
                        }
                    }
                }
                else
                {

                    System.Net.HttpWebResponse response;
                    try
                    {
                        var request = System.Net.WebRequest.Create(urls[urls.Count - 1]) as System.Net.HttpWebRequest;
                        response = request.GetResponse() as System.Net.HttpWebResponse;
                    }
                    catch (Exception ex)
                    {
                        ProgressPatch.instance.ErrorText(ex);
                        Error.Invoke();
                        yield break;
                    }

                    using (var inputStream = response.GetResponseStream())
                    using (var outputStream = File.Create(MGUtils.PathCombine(MGPatcherControllVersion.instance.PATH, Path.GetFileName(urls[urls.Count - 1]))))
                    {
                        // Up to 16 MiB per read, one read per frame because of the yield below.
                        var buffer = new byte[1024 * 1024 * 16];
                        int bytesRead;
                        long downloadBytes = 0;
                        float fakeProgress = 0;
                        do
                        {
                            // With no total known, the bar value rises 0.001 per chunk and wraps
                            // to 0 after reaching 1, only to show activity; the text carries the
                            // byte count.
                            if (fakeProgress < 1)
                                fakeProgress += 0.001f;
                            else
                                fakeProgress = 0;
                            bytesRead = inputStream.Read(buffer, 0, buffer.Length);
                            outputStream.Write(buffer, 0, bytesRead);
                            downloadBytes += bytesRead;
                            callback.Invoke(MGPatcherClient.ClientLanguages.LanguageControll.language.DownloadingFile + "[" + MGUtils.HumanReadableSizeFormat(downloadBytes) + "]", fakeProgress);
                            // A zero-byte read ends the stream; the URL is removed only on status
                            // 200 OK, otherwise the outer loop requests the same URL again.
                            if (bytesRead == 0 &&  response.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                urls.RemoveAt(urls.Count - 1);
                            }
                            yield return null;
                        }
                        while (bytesRead != 0);
                    }

                }

            }
            if(urls.Count == 0)
            {
                downloadDone = true;
            }
        }

        /// <summary>
        /// DownloadFile gets a copy of urls, so urls stays intact; patches is copied for Patch too,
        /// and Update later still needs the array itself to delete the archives.
        /// </summary>
        private IEnumerator UpdateProcess()
        {
            StartCoroutine(DownloadFile(new List<string>(urls), (status, progress) =>
            {
                ProgressPatch.instance.StatusUpdate(status);
                ProgressPatch.instance.ProgressBar(progress);
            }));

            while (downloadDone == false)
            {
                yield return null;
            }
            if (isStartPatch == false)
            {
                isStartPatch = true;
                MGPatcher.Patch(new List<string>(patches), MGPatcherControllVersion.instance.PATH, (status, progress) =>
                {
                    ProgressPatch.instance.StatusUpdate(status);
                    ProgressPatch.instance.ProgressBar(progress);
                });
            }
        }

        public bool loadUpdaterPatcherScene { get; set; }

        public string currentSceneName { get; set; }

        private void Update()
        {
            if (loadUpdaterPatcherScene)
            {
                loadUpdaterPatcherScene = false;
                MGPatcherControllVersion.instance.LoadPatcherUpdateScene();
            }
            currentSceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            if (PatchDone == true)
            {
                PatchDone = false;
                // Both sides get LastVersion, so the English label reads e.g. "Version 1.2/1.2".
                ProgressPatch.instance.SetVersion(MGPatcherControllVersion.instance.LastVersion, MGPatcherControllVersion.instance.LastVersion);
                foreach (string patchName in patches)
                {
                    // File.Delete ignores missing files, but patches must be non-null, so
                    // StartUpdate must have run.
                    File.Delete(MGUtils.PathCombine(MGPatcherControllVersion.instance.PATH, patchName));
                }
                UpdateDone.Invoke();
            }
        }
    }
}
