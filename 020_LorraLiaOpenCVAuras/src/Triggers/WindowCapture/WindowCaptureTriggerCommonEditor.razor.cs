using TordaLor.Blazor;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

/// <summary>
/// The capture settings every computer-vision trigger keeps (target window, source, frame rates, cursor, border, latency, preview).
/// </summary>
public partial class WindowCaptureTriggerCommonEditor : BlazorReactiveComponent<IWindowCaptureTrigger>
{
}
