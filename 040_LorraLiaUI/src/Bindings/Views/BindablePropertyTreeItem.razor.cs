using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Scaffolding;
using TordaLor.UI;

namespace LorraLia.UI.Bindings.Views;

public partial class BindablePropertyTreeItem : BlazorReactiveComponent<TreeViewItemViewModel>
{
}
