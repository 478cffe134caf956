using AntDesign;
using LorraLia.UI.MainWindow.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using System.Reactive.Linq;
using System.Windows;

namespace LorraLia.UI.MainWindow.Views;

/// <summary>
/// Blazor tabs component bound to an IMainWindowSecondaryPanel as its data context.
/// </summary>
public partial class MainWindowWebTabs : BlazorReactiveComponent<IMainWindowSecondaryPanel>
{
}
