namespace LorraLia.Blazor.Controls;

public partial class AuraEventLogViewer
{
    /// <summary>
    /// Whether the log follows new records; the viewer watches it from OnParametersSet.
    /// </summary>
    public bool AutoScroll { get; set; }
}
