namespace LorraLia.Blazor.Shared.Controls;

public partial class ProjectCodePreview
{
    /// <summary>
    /// Name of the project file shown, empty when none was found.
    /// </summary>
    public string DetectedFileName { get; private set; } = string.Empty;

    /// <summary>
    /// Highlighting language of the file shown.
    /// </summary>
    public string DetectedLanguage { get; private set; } = string.Empty;
}
