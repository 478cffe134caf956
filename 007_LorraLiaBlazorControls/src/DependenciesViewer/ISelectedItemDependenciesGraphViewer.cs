/*
 * Pairs an aura tree selection service with a dependencies viewer, as a disposable reactive
 * object.
 */
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls.DependenciesViewer;

public interface ISelectedItemDependenciesGraphViewer : IDisposableReactiveObject
{
    IAuraTreeSelectionService SelectionService { get; }

    IDependenciesViewerViewModel DependenciesViewer { get; }
}
