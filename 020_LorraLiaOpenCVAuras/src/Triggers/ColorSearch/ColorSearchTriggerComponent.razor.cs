using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.OpenCVAuras.Triggers.ColorSearch;

[BlazorView(DataContextType = typeof(ColorSearchTrigger))]
public partial class ColorSearchTriggerComponent : BlazorReactiveComponent<ColorSearchTrigger>
{
}
