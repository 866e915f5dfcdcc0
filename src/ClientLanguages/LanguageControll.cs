/*
 * Picks the text table for the language currently chosen in ProgressPatch.
 */
using MGPatcherClient.Core;

namespace MGPatcherClient.ClientLanguages
{
    public class LanguageControll
    {
        /// <summary>
        /// Builds a new table on every read by comparing ProgressPatch.instance.language against
        /// each enum value in turn; English and any unlisted value fall through to English.
        /// ProgressPatch.instance must already be set by Awake.
        /// </summary>
        public static LanguageBase language
        {
            get
            {
                if (ProgressPatch.instance.language == Languages.Russian)
                    return new Russian();
                else if (ProgressPatch.instance.language == Languages.French)
                    return new France();
                else if (ProgressPatch.instance.language == Languages.German)
                    return new German();
                else if (ProgressPatch.instance.language == Languages.Turkish)
                    return new Turkish();
                else if (ProgressPatch.instance.language == Languages.Spanich)
                    return new Spanich();
                else
                    return new English();
            }
        }
    }
}
