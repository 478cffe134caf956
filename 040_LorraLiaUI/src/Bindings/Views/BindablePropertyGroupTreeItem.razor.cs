using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.UI;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.UI.Bindings.Views;

public partial class BindablePropertyGroupTreeItem : BlazorReactiveComponent<IDirectoryTreeViewItemViewModel>
{
}
