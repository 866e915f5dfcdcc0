/*
 * Acts as the UI bridge for the patcher: other code stores status, progress, error and version
 * values through setter methods, and Update copies them into the assigned Text and Image widgets
 * each frame. Its language field decides which text table LanguageControll returns, and its button
 * handlers start the update or the game.
 */
using MGPatcherClient.ClientLanguages;
using UnityEngine;
using UnityEngine.UI;

namespace MGPatcherClient.Core
{
    public class ProgressPatch : MonoBehaviour
    {
        /// <summary>
        /// Read by LanguageControll.language on every access, so a change takes effect from the
        /// next read.
        /// </summary>
        public Languages language = Languages.English;

        public Text progressText;
        public Text statusUpdateText;
        public Text versionText;
        public Text errorText;
        public Image progressBar;
        public Dropdown languageMenu;

        private static ProgressPatch _instance;

        public static ProgressPatch instance
        {
            get
            {
                return _instance;
            }
        }

        string Status { get; set; }
        float Progress { get; set; }
        string Error { get; set; }
        string CurrentVersion { get; set; }
        string LastVersion { get; set; }
        private void Awake()
        {
            _instance = this;
        }

        /// <summary>
        /// When languageMenu is assigned, its current value overrides the passed index.
        /// </summary>
        public void OnChangeLanguage(int value)
        {
            language = (Languages)value;

            if (languageMenu != null)
            {
                language = (Languages)languageMenu.value;
            }

        }

        /// <summary>
        /// Keeps only the latest message; mess must not be null.
        /// </summary>
        public void ErrorText(object mess)
        {
            Error = "ERROR: " + mess.ToString();
        }

        public void SetVersion(string currentVersion, string lastVersion)
        {
            CurrentVersion = currentVersion;
            LastVersion = lastVersion;
        }

        public void ProgressBar(float progress)
        {
            Progress = progress;
        }

        public void StatusUpdate(string status)
        {
            Status = status;
        }

        private void Update()
        {
            if (errorText != null && Error != null) errorText.text = Error;

            // Truncates, so 0.999 shows 99%; values above 1 are clamped to a full bar and 100%.
            int currentProgress = (int)(Progress * 100);

            if (Progress <= 1)
            {
                if (progressBar) 
                    progressBar.fillAmount = Progress;
                if (progressText)
                    progressText.text = currentProgress + "%";
            }
            else
            {
                if (progressBar)
                    progressBar.fillAmount = 1;
                if (progressText)
                    progressText.text = "100%";
            }

            // Nothing is shown until SetVersion has supplied both values.
            if (versionText != null && CurrentVersion != null && LastVersion != null)
                versionText.text = LanguageControll.language.Version + CurrentVersion + "/" + LastVersion;
            if (statusUpdateText != null && Status != null) statusUpdateText.text = Status;
        }

        public void OnClickUpdate()
        {
            // Needs an MGPatcherUpdater that has run Awake, since instance is null until then.
            MGPatcherUpdater.instance.StartUpdate();
        }

        public void OnClickPlay()
        {
            MGPatcherControllVersion.instance.LoadGameScene();
        }
    }

}
