/*
 * Provides the French message table for the patcher, selected by LanguageControll.language when
 * ProgressPatch's language is French. Each override returns a constant string, and most end in a
 * space because callers join further text onto them, such as a size in brackets or a version pair.
 */
namespace MGPatcherClient.ClientLanguages
{
    /// <summary>
    /// LanguageControll instantiates this class for Languages.French.
    /// </summary>
    public class France : LanguageBase
    {
        /// <summary>
        /// Same text as the English table; ProgressPatch.Update follows it with the current and
        /// last version joined by a slash.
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
                return "Vérification de la version";
            }
        }

        /// <summary>
        /// DownloadFile follows it with sizes from MGUtils.HumanReadableSizeFormat, e.g. "[1.50
        /// KB]" when streaming without a known total.
        /// </summary>
        public override string DownloadingFile
        {
            get
            {
                return "Filet de dovnloading ";
            }
        }

        public override string Open
        {
            get
            {
                return "Ouvert ";
            }
        }

        public override string Removing
        {
            get
            {
                return "Remuving ";
            }
        }

        public override string Add
        {
            get
            {
                return "L'add ";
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
                return "Chekking ";
            }
        }

        public override string ExtractFile
        {
            get
            {
                return "Extrait de filet ";
            }
        }

        public override string UpdateDone
        {
            get
            {
                return "Mise à jour dong ";
            }
        }

        /// <summary>
        /// CheckVersion, UpdateNR and UpdateR are the three entries in this table that carry no
        /// trailing space.
        /// </summary>
        public override string UpdateNR
        {
            get
            {
                return "Pas de mise à jour nécessaire";
            }
        }

        public override string UpdateR
        {
            get
            {
                return "Mise à jour requise";
            }
        }

        public override string InvalidPatchFile
        {
            get
            {
                return "Invalide patch fichier ";
            }
        }

        public override string PatcherBrokeClient
        {
            get
            {
                return "Programme cassé jeu ";
            }
        }
        public override string CurrentVersionNotFound
        {
            get
            {
                return "Actuel fichier de version non trouvée ";
            }
        }
        public override string CurrentVersionIsEmpty
        {
            get
            {
                return "La version actuelle est vide ";
            }
        }
        /// <summary>
        /// Last of the overrides; every abstract member of LanguageBase must be overridden here, or
        /// this class will not compile.
        /// </summary>
        public override string CantDownloadVersion
        {
            get
            {
                return "Vous ne pouvez pas télécharger la version ";
            }
        }
    }
}
