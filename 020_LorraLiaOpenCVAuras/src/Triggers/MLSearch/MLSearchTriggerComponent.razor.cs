using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.OpenCVAuras.Triggers.MLSearch;

[BlazorView(DataContextType = typeof(MLSearchTrigger))]
public partial class MLSearchTriggerComponent : BlazorReactiveComponent<MLSearchTrigger>
{
}
