using LorraLia.Shared;
using LorraLia.Shared.Model;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Modularity;

namespace LorraLia.Blazor.Controls;

[BlazorView(ViewTypeKey = nameof(ExpandableComplexPositionAnchorEditorTemplate), DataContextType = typeof(IComplexPositionModel))]
public partial class ExpandableComplexPositionAnchorEditorTemplate : BlazorReactiveComponent<IComplexPositionModel>
{
}
