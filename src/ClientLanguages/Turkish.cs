/*
 * Provides the Turkish wording of the patcher's messages, chosen by LanguageControll.language when
 * ProgressPatch's language is Languages.Turkish. Each getter returns a fixed string with no state
 * or lookup, and the entries that callers extend, such as Version and DownloadingFile, end in a
 * space so appended values stay separated.
 */
namespace MGPatcherClient.ClientLanguages
{
    /// <summary>
    /// Stateless; each lookup through LanguageControll builds a new one.
    /// </summary>
    public class Turkish : LanguageBase
    {
        /// <summary>
        /// ProgressPatch.Update appends CurrentVersion + "/" + LastVersion, producing a label
        /// ending in e.g. "1.0/1.2".
        /// </summary>
        public override string Version
        {
            get
            {
                return "Versiyon ";
            }
        }

        public override string CheckVersion
        {
            get
            {
                return "Versiyon kontrol ediliyor";
            }
        }

        /// <summary>
        /// MGPatcherUpdater.DownloadFile places a bracketed size right after the trailing space,
        /// refreshed on each pass of its download loop.
        /// </summary>
        public override string DownloadingFile
        {
            get
            {
                return "Dosya İndiriliyor ";
            }
        }

        public override string Open
        {
            get
            {
                return "Aç ";
            }
        }

        public override string Removing
        {
            get
            {
                return "Siliniyor ";
            }
        }

        public override string Add
        {
            get
            {
                return "Ekle ";
            }
        }

        public override string Modifing
        {
            get
            {
                return "Düzenleniyor ";
            }
        }

        public override string Checking
        {
            get
            {
                return "Kontrol Ediliyor ";
            }
        }

        public override string ExtractFile
        {
            get
            {
                return "Dosyayı çıkart ";
            }
        }

        public override string UpdateDone
        {
            get
            {
                return "Güncelleme tamamlandı. ";
            }
        }

        /// <summary>
        /// Ends with a full stop and no trailing space, as does UpdateR.
        /// </summary>
        public override string UpdateNR
        {
            get
            {
                return "Güncelleme yok.";
            }
        }

        public override string UpdateR
        {
            get
            {
                return "Güncelleme gerekli.";
            }
        }

        public override string InvalidPatchFile
        {
            get
            {
                return "Yalnış patch dosyası. ";
            }
        }

        public override string PatcherBrokeClient
        {
            get
            {
                return "Oyun dosyaları hatalı. ";
            }
        }
        public override string CurrentVersionNotFound
        {
            get
            {
                return "Versiyon dosyası kayıp. ";
            }
        }
        public override string CurrentVersionIsEmpty
        {
            get
            {
                return "Versiyon dosyası boş. ";
            }
        }
        /// <summary>
        /// Last override; the compiler requires one here for every member of LanguageBase, since
        /// this class is not abstract.
        /// </summary>
        public override string CantDownloadVersion
        {
            get
            {
                return "Versiyon dosyası kayıp. ";
            }
        }
    }

}
