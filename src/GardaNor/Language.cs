namespace GardaNor;

/// <summary>
/// Texts shared by the pages' dialogs.
/// </summary>
public static class Language
{
    public const string Cancel = "Anuluj";
}
