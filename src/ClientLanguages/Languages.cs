/*
 * Selectable languages; ProgressPatch casts dropdown indices straight to these values, so their
 * order matters.
 */
namespace MGPatcherClient.ClientLanguages
{
    public enum Languages
    {
        English = 0,
        Russian = 1,
        French = 2,
        German = 3,
        Turkish = 4,
        Spanich = 5
    }
}
