using LorraLia.Shared;
using LorraLia.Shared.Model;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Modularity;

namespace LorraLia.Blazor.Controls;

[BlazorView(ViewTypeKey = nameof(ExpandableComplexContentAnchorEditorTemplate), DataContextType = typeof(IComplexPositionModel))]
public partial class ExpandableComplexContentAnchorEditorTemplate : BlazorReactiveComponent<IComplexPositionModel>
{
}
