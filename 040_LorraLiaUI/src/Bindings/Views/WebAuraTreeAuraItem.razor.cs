using LorraLia.Shared;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Wpf;
using TordaLor.Scaffolding;
using TordaLor.Services;
using TordaLor.UI;
using Unity;

namespace LorraLia.UI.Bindings.Views;

public partial class WebAuraTreeAuraItem : BlazorReactiveComponent<ITreeViewItemViewModel>
{
}
