/*
 * Declares the read-only strings every client language must supply. Each concrete language
 * overrides all of them, and LanguageControll.language hands callers one of those subclasses, so
 * UI code reads text without knowing which language is active.
 */
namespace MGPatcherClient.ClientLanguages
{
    public abstract class LanguageBase
    {
        //Аттрибуты должны быть public так как все языки наследуют свойста. 

        public abstract string Version { get; }
        public abstract string CheckVersion { get; }
        public abstract string DownloadingFile { get; }
        public abstract string Open { get; }
        public abstract string Removing { get;  }
        public abstract string Add { get; }
        public abstract string Modifing { get; }
        public abstract string Checking { get; }
        public abstract string ExtractFile { get; }
        public abstract string UpdateDone { get; }
        public abstract string UpdateNR { get;  }
        public abstract string UpdateR { get; }
        public abstract string InvalidPatchFile { get; }
        public abstract string PatcherBrokeClient { get; }
        public abstract string CurrentVersionNotFound { get; }
        public abstract string CurrentVersionIsEmpty { get; }
        public abstract string CantDownloadVersion { get; }
    }
}
