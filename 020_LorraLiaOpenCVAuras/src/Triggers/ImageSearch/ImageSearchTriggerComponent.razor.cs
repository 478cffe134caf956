using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.OpenCVAuras.Triggers.ImageSearch;

[BlazorView(DataContextType = typeof(ImageSearchTrigger))]
public partial class ImageSearchTriggerComponent : BlazorReactiveComponent<ImageSearchTrigger>
{
}
