using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.UI;
using TordaLor.Scaffolding;

namespace LorraLia.UI.Bindings.Views;

public partial class WebAuraTreeViewNode : BlazorReactiveComponent<ITreeViewItemViewModel>
{
}
