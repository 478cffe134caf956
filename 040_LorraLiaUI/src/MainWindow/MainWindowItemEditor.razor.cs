using AntDesign;
using LorraLia.Shared.Metadata;
using LorraLia.UI.AuraTree.ViewModels;
using LorraLia.UI.Core.Views;
using LorraLia.UI.MainWindow.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Scaffolding;

namespace LorraLia.UI.MainWindow;

/// <summary>
/// Blazor component for the main window item editor; its markup and logic live in the paired razor
/// file.
/// </summary>
public partial class MainWindowItemEditor : BlazorReactiveComponent
{
}
