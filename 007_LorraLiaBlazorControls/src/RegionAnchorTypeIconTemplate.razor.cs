using LorraLia.Shared.Model;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.Blazor.Controls;

[BlazorView(DataContextType = typeof(RegionAnchorType), ViewTypeKey = "RegionAnchorTypeIconTemplate")]
public partial class RegionAnchorTypeIconTemplate : BlazorReactiveComponent
{
}
