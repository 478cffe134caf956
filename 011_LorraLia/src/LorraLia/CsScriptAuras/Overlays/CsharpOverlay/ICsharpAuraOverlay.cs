using LorraLia.Scripting.Projects;
using LorraLia.Shared.Overlays;

namespace LorraLia.CsScriptAuras.Overlays.CsharpOverlay;

/// <summary>
/// Overlay whose content comes from a script project, shown by its body view.
/// </summary>
public interface ICsharpAuraOverlay : IAuraOverlay, IHasAuraScriptProject
{
    bool EnableBrowserHotkeys { get; set; }
}
