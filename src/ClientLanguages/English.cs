/*
 * Supplies the English wording for every status and error message the patcher shows, each as a
 * fixed string returned by a LanguageBase override. LanguageControll.language returns a new
 * English instance whenever the selected language is English or matches none of its other
 * branches, so this table is what users see by default.
 */
namespace MGPatcherClient.ClientLanguages
{
    /// <summary>
    /// Holds no state, so a fresh instance on every lookup behaves the same as a shared one.
    /// </summary>
    public class English : LanguageBase
    {

        /// <summary>
        /// Prefix for the version label: ProgressPatch.Update appends current version, slash and
        /// last version, giving e.g. "Version 1.0/1.2".
        /// </summary>
        public override string Version
        {
            get
            {
                return "Version ";
            }
        }

        public override string CheckVersion
        {
            get
            {
                return "Checking version";
            }
        }

        /// <summary>
        /// Prefix for download status; MGPatcherUpdater.DownloadFile appends a bracketed size such
        /// as "[10.00 MB/5.00 MB] ", hence the trailing space.
        /// </summary>
        public override string DownloadingFile
        {
            get
            {
                return "Downloading file ";
            }
        }

        public override string Open
        {
            get
            {
                return "Open ";
            }
        }

        public override string Removing
        {
            get
            {
                return "Removing ";
            }
        }

        public override string Add
        {
            get
            {
                return "Add ";
            }
        }

        public override string Modifing
        {
            get
            {
                return "Modifing ";
            }
        }

        public override string Checking
        {
            get
            {
                return "Checking ";
            }
        }

        public override string ExtractFile
        {
            get
            {
                return "Extract file ";
            }
        }

        public override string UpdateDone
        {
            get
            {
                return "Update done ";
            }
        }

        /// <summary>
        /// Unlike most entries here it ends without a space, so text joined straight onto it would
        /// touch the last word.
        /// </summary>
        public override string UpdateNR
        {
            get
            {
                return "Update not required";
            }
        }

        public override string UpdateR
        {
            get
            {
                return "Update required";
            }
        }

        public override string InvalidPatchFile
        {
            get
            {
                return "Invalid patch file ";
            }
        }

        public override string PatcherBrokeClient
        {
            get
            {
                return "Program broke game ";
            }
        }
        public override string CurrentVersionNotFound
        {
            get
            {
                return "Current version file not found ";
            }
        }
        public override string CurrentVersionIsEmpty
        {
            get
            {
                return "Current version is empty ";
            }
        }
        public override string CantDownloadVersion
        {
            get
            {
                return "Can't download version ";
            }
        }
    }
}
