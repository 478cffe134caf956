using DynamicData;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Wpf;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;
using TordaLor.UI;

namespace LorraLia.UI.Bindings.Views;

public partial class WebAuraTreeFolderItem : BlazorReactiveComponent<ITreeViewItemViewModel>
{
}
