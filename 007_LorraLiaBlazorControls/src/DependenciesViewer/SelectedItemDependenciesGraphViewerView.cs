/*
 * Reactive Blazor component over the selected item dependencies graph viewer, adding no members.
 */
using System.Windows;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Controls.DependenciesViewer;

public class SelectedItemDependenciesGraphViewerView : BlazorReactiveComponent<ISelectedItemDependenciesGraphViewer>
{
}
