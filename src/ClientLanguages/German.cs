/*
 * Holds the German wording of the patcher's messages; LanguageControll.language creates an
 * instance whenever ProgressPatch's language field equals Languages.German. Every string is a
 * constant returned from an override of LanguageBase, so switching language changes only which
 * subclass supplies text, not how callers build their messages.
 */
namespace MGPatcherClient.ClientLanguages
{

    public class German : LanguageBase
    {
        /// <summary>
        /// Spelled as in English; in ProgressPatch.Update it precedes e.g. "1.0/1.2", so the
        /// trailing space separates label and numbers.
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
                return "Überprüfe Version";
            }
        }

        /// <summary>
        /// DownloadFile adds a size in square brackets right after this text: total and received
        /// when the length is known, or only the received count when streaming.
        /// </summary>
        public override string DownloadingFile
        {
            get
            {
                return "Lade Datei herunter ";
            }
        }

        public override string Open
        {
            get
            {
                return "Öffnen ";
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
                return "Füge hinzu ";
            }
        }

        public override string Modifing
        {
            get
            {
                return "Modifiziere ";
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
                return "Extrahiere Datei ";
            }
        }

        public override string UpdateDone
        {
            get
            {
                return "Update fertig ";
            }
        }

        /// <summary>
        /// One of the few entries with no trailing space, alongside CheckVersion and UpdateR.
        /// </summary>
        public override string UpdateNR
        {
            get
            {
                return "Update nicht erforderlich";
            }
        }

        public override string UpdateR
        {
            get
            {
                return "Update erforderlich";
            }
        }

        public override string InvalidPatchFile
        {
            get
            {
                return "Ungültige Patch Datei ";
            }
        }

        public override string PatcherBrokeClient
        {
            get
            {
                return "Programm hat Spiel beschädigt ";
            }
        }
        public override string CurrentVersionNotFound
        {
            get
            {
                return "Aktuelle Versions-Datei nicht gefunden ";
            }
        }
        public override string CurrentVersionIsEmpty
        {
            get
            {
                return "Aktuelle Version ist leer ";
            }
        }
        /// <summary>
        /// Adding a member to LanguageBase requires a matching override here and in every other
        /// table, since this class is not abstract.
        /// </summary>
        public override string CantDownloadVersion
        {
            get
            {
                return "Kann die Version nicht herunterladen ";
            }
        }
    }

}
