using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.OpenCVAuras.Triggers.TextSearch;

[BlazorView(DataContextType = typeof(TextSearchTrigger))]
public partial class TextSearchTriggerComponent : BlazorReactiveComponent<TextSearchTrigger>
{
}
