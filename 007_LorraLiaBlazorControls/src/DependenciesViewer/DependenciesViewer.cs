/*
 * Reactive Blazor component over a dependencies viewer view model, adding no members.
 */
using LorraLia.Shared;
using JetBrains.Annotations;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Controls.DependenciesViewer;

public class DependenciesViewer : BlazorReactiveComponent<IDependenciesViewerViewModel>
{
}
