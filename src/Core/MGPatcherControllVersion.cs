/*
 * Keeps a persistent singleton that loads patcher settings from the MGPatcherData resource, then
 * checks on a background thread whether the server lists versions newer than the installed one.
 * The worker reads the installed version, downloads the version list and sets private flags.
 * Update, on Unity's main thread, turns each flag into a single UnityEvent and a status message.
 * Versions then holds the pending versions that MGPatcher applies, and SaveLastVersion records
 * progress in a CurrentVersion file under PATH. Awake also installs a process-wide server
 * certificate check that the web requests use.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using UnityEngine;
using MGPatcherClient.Core.Data;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.IO;
using System.Net.Security;
using System.Net;

namespace MGPatcherClient.Core
{
    [Serializable]
    public class MGPatcherControllVersion : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the instance that wakes last is the one that instance returns.
        /// </summary>
        static MGPatcherControllVersion _instance;      
        /// <summary>
        /// Serializable UnityEvent subclasses let listeners be wired in the Inspector.
        /// </summary>
        [Serializable]
        public class Server_Available : UnityEvent { }
        [Serializable]
        public class Server_Not_Available : UnityEvent { }
        [Serializable]
        public class Upgrade_Required : UnityEvent { }
        [Serializable]
        public class Upgrade_Not_Required : UnityEvent { }
        [Serializable]
        public class Error_ : UnityEvent { }   
        public Server_Available ServerAvailable;
        public Server_Not_Available ServerNotAvailable;
        public Upgrade_Required UpgradeRequired;
        public Upgrade_Not_Required UpgradeNotRequired;
        public Error_ Error;

        string _PATH;
        /// <summary>
        /// versions stays null until CheckVersion runs on the worker thread.
        /// </summary>
        string[] versions; string lastVersion;
        MGPatcherData mgpd;

        public string PATH { get { return _PATH; } }
        public string[] Versions { get { return versions; } }
        public string CurrentVersion { get { return currentVersion;  } }
        public string LastVersion { get { return lastVersion; } }        
        public string currentVersion { get; set; }
        public string versionUrl { get; set; }
        public string patchesUrl { get; set; }
        public string gameName { get; set; }
        public string formatPatchName { get; set; }
        public bool directUpdate { get; set; }
        public int indexStartScene { get; set; }
        /// <summary>
        /// Read in Awake and on the worker, so it must be set before Awake, for example in the
        /// Inspector; when true, the installed version comes from the CurrentVersion file, not from
        /// the asset.
        /// </summary>
        public bool isSeparateProgram = false;
        public static MGPatcherControllVersion instance { get { return _instance; } }
        private void Awake()
        {
            _instance = this;
            // Keeps this object alive across scene loads until LoadGameScene destroys it.
            DontDestroyOnLoad(gameObject);               
            _PATH = SetPath();                   
            mgpd = Resources.Load("MGPatcherData") as MGPatcherData;            
            if (!isSeparateProgram) currentVersion = mgpd.currentVersion;
            versionUrl = mgpd.versionUrl;
            patchesUrl = mgpd.patchesUrl;
            gameName = mgpd.gameName;
            directUpdate = mgpd.directUpdate;
            formatPatchName = mgpd.formatPatchName;
            indexStartScene = mgpd.indexStartScene;
            // All settings are copied out first, so the asset can be unloaded here.
            Resources.UnloadAsset(mgpd); mgpd = null;
            Resources.UnloadUnusedAssets();
            // This replaces certificate validation for every ServicePointManager connection in the
            // process, not only for this patcher's requests.
            ServicePointManager.ServerCertificateValidationCallback = MyRemoteCertificateValidationCallback;
        }
        public virtual string SetPath()
        {
            return Directory.GetParent(Application.dataPath).ToString();            
        }

        /// <summary>
        /// Missing certificates and name mismatches are refused outright. For other errors, each
        /// chain status other than RevocationStatusUnknown triggers a rebuild of the chain, with
        /// online revocation checks over the whole chain and a one-minute fetch timeout, and any
        /// failed rebuild rejects. If every status is RevocationStatusUnknown, the certificate is
        /// accepted.
        /// </summary>
        public bool MyRemoteCertificateValidationCallback(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            bool isOk = true;
            if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNotAvailable | SslPolicyErrors.RemoteCertificateNameMismatch)) != SslPolicyErrors.None) return false;
            // If there are errors in the certificate chain, look at each error to determine the cause.  
            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                for (int i = 0; i < chain.ChainStatus.Length; i++)
                {
                    if (chain.ChainStatus[i].Status != X509ChainStatusFlags.RevocationStatusUnknown)
                    {
                        chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                        chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                        chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                        chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreEndRevocationUnknown | X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown | X509VerificationFlags.IgnoreRootRevocationUnknown;
                        bool chainIsValid = chain.Build((X509Certificate2)certificate);
                        if (!chainIsValid)
                        {
                            isOk = false;
                        }
                    }
                }
            }
            return isOk;
        }

        private void Start()
        {
            // ProgressPatch.instance must already exist when Start runs.
            language = ProgressPatch.instance.language;
            ProgressPatch.instance.StatusUpdate(ClientLanguages.LanguageControll.language.CheckVersion + "...");                                                                 
            // The version read and the network download run off the main thread so the UI keeps
            // drawing.
            Thread bgrVersionCheck = new Thread(StartProcess);
            bgrVersionCheck.Start();                                           
        }

        private void Update()
        {
            // Each flag is cleared before its event fires, so every signal from the worker is
            // raised once, on the main thread where Unity calls are allowed.
            if (serverAv)
            {
                serverAv = false;
                ServerAvailable.Invoke();
            }
            if (serverNotAv)
            {
                serverNotAv = false;
                ServerNotAvailable.Invoke();
            }
            if (updateReq)
            {
                updateReq = false;
                ProgressPatch.instance.StatusUpdate(ClientLanguages.LanguageControll.language.UpdateR);
                UpgradeRequired.Invoke();
            }
            if (updateNotReq)
            {                
                updateNotReq = false;
                ProgressPatch.instance.StatusUpdate(ClientLanguages.LanguageControll.language.UpdateNR);
                UpgradeNotRequired.Invoke();                                         
            }
        }
        bool serverAv = false;
        bool serverNotAv = false;
        bool updateReq = false;
        bool updateNotReq = false;
        ClientLanguages.Languages language = ClientLanguages.Languages.English;
        void StartProcess()
        {
            // A failed read of the CurrentVersion file is only reported; the check goes on with
            // whatever currentVersion holds.
            try
            {
                // Check version             
                if (isSeparateProgram) currentVersion = MGVersionControll.LoadVersionFromFile(MGUtils.PathCombine(PATH, "CurrentVersion"));
            }
            catch (Exception ex)
            {
                if (ProgressPatch.instance != null) ProgressPatch.instance.ErrorText(ClientLanguages.LanguageControll.language.CurrentVersionNotFound + ex);               
            }
            // An empty version is reported but does not stop the check.
            if (currentVersion == "")  if (ProgressPatch.instance != null) ProgressPatch.instance.ErrorText(ClientLanguages.LanguageControll.language.CurrentVersionIsEmpty);
            try
            {
                // The list is fetched from a file named version under versionUrl.
                string serverVersion = MGDownloader.DownloadString(MGUtils.PathCombine(versionUrl, "version"));
                CheckVersion(serverVersion);
                // Set only after CheckVersion succeeds; a failed download or parse sets
                // serverNotAv instead.
                serverAv = true;
                
            }
            catch (Exception ex)
            {
                if (ProgressPatch.instance != null) ProgressPatch.instance.ErrorText(ClientLanguages.LanguageControll.language.CantDownloadVersion + ex);
                serverNotAv = true;                
            }                              
        }

        /// <summary>
        /// Versions becomes the server versions newer than currentVersion. With list [1.0, 1.1,
        /// 1.2] and current 1.1, it is [1.2] and an update is required. If current is 1.2, it is
        /// empty and no update is required. A current version not in the list gets the whole list.
        /// </summary>
        void CheckVersion(string versionsString)
        {
            string[] serverVersions = MGVersionControll.TranscriptVersions(versionsString);
            int vIndex = -1;
            for (int i = 0; i < serverVersions.Length; i++)
            {
                // There is no break, so with a repeated version the last match wins.
                if (serverVersions[i] == currentVersion)
                {
                    vIndex = i;
                }
            }
            // start_version, or a version not on the server, queues every server version.
            if (vIndex != -1 && currentVersion != "start_version")
            {
                // With five server versions and current at index 2, the array holds 5 - 2 - 1 = 2
                // versions; current as the last entry gives 0.
                if (serverVersions.Length!=0) versions = new string[serverVersions.Length - vIndex - 1];
                int v = 0;
                for (int i = (vIndex + 1); i < serverVersions.Length; i++)
                {
                    versions[v] = serverVersions[i];
                    v++;
                }
            }
            else
            {
                versions = serverVersions;
            }
            // lastVersion is the newest pending version, or the current one when nothing is
            // pending.
            if (versions.Length != 0)
            {
                lastVersion = versions[versions.Length - 1];
                updateReq = true;
            }
            else
            {
                lastVersion = currentVersion;
                updateNotReq = true;
            }
            if (ProgressPatch.instance != null)
            {
                ProgressPatch.instance.SetVersion(currentVersion, lastVersion);
                ProgressPatch.instance.ProgressBar(1.0f);
            }
        }
        public void SaveLastVersion(string version)
        {
            // Overwrites the CurrentVersion file that StartProcess reads in standalone mode.
            MGVersionControll.SaveVersionToFile(MGUtils.PathCombine(PATH, "CurrentVersion"), version);
        }
        public void LoadGameScene()
        {
            // Loads the start scene by build index, then destroys this object, which
            // DontDestroyOnLoad had kept alive.
            SceneManager.LoadScene(indexStartScene);
            DestroyImmediate(gameObject);
        }

        public void LoadPatcherUpdateScene()
        {
            // MGPatcher's worker waits for currentSceneName to equal this scene's name.
            SceneManager.LoadScene("UpdaterPatcherScene");
        }
    }
}
