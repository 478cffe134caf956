using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

[BlazorView(DataContextType = typeof(WindowCaptureTrigger))]
public partial class WindowCaptureTriggerComponent : BlazorReactiveComponent<IWindowCaptureTrigger>
{
}
