/*
 * Gives the Russian text for the patcher's messages; LanguageControll.language returns a new
 * Russian instance when the chosen language is Languages.Russian, the first value its branches
 * test. Strings are constants from LanguageBase overrides, and most end with a space because
 * status code appends sizes or versions after them.
 */
namespace MGPatcherClient.ClientLanguages
{
    /// <summary>
    /// Stateless, so building one per lookup costs only the object.
    /// </summary>
    public class Russian : LanguageBase
    {
        /// <summary>
        /// ProgressPatch.Update builds the version line as this prefix plus CurrentVersion, "/" and
        /// LastVersion.
        /// </summary>
        public override string Version
        {
            get
            {
                return "Версия ";
            }
        }

        public override string CheckVersion
        {
            get
            {
                return "Проверка версии";
            }
        }

        /// <summary>
        /// Prefix for download progress; MGPatcherUpdater.DownloadFile appends a size such as
        /// "[3.00 MB/1.50 MB] ".
        /// </summary>
        public override string DownloadingFile
        {
            get
            {
                return "Скачивание файла ";
            }
        }

        public override string Open
        {
            get
            {
                return "Открытие ";
            }
        }

        public override string Removing
        {
            get
            {
                return "Удаление ";
            }
        }

        public override string Add
        {
            get
            {
                return "Добавление ";
            }
        }

        public override string Modifing
        {
            get
            {
                return "Изменение ";
            }
        }

        public override string Checking
        {
            get
            {
                return "Проверка ";
            }
        }

        /// <summary>
        /// Unlike the other prefix entries of this table it has no trailing space, so anything
        /// appended would join the last word directly.
        /// </summary>
        public override string ExtractFile
        {
            get
            {
                return "Извлечение файла";
            }
        }

        public override string UpdateDone
        {
            get
            {
                return "Обновление завершено! ";
            }
        }

        public override string UpdateNR
        {
            get
            {
                return "Обновление не требуется";
            }
        }

        public override string UpdateR
        {
            get
            {
                return "Требуется обновление";
            }
        }

        public override string InvalidPatchFile
        {
            get
            {
                return "Патч фаил поврежден ";
            }
        }

        public override string PatcherBrokeClient
        {
            get
            {
                return "Программа сломала игру ";
            }
        }
        public override string CurrentVersionNotFound
        {
            get
            {
                return "Файл текущей версии не существует ";
            }
        }
        public override string CurrentVersionIsEmpty
        {
            get
            {
                return "Нет информации о текущей версии ";
            }
        }
        /// <summary>
        /// Final override; the members here must match LanguageBase's abstract set exactly for the
        /// class to compile.
        /// </summary>
        public override string CantDownloadVersion
        {
            get
            {
                return "Невозможно скачать файл версии ";
            }
        }
    }

}
