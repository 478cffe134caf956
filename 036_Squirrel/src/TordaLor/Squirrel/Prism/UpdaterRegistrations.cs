using TordaLor.Squirrel.Updater;
using Unity;
using Unity.Extension;

namespace TordaLor.Squirrel.Prism;

/// <summary>
/// Registers the updater services of this part (the updater, its window and view model) and runs the events
/// handler, which acts on the install, update and uninstall arguments the updater starts the program with.
/// </summary>
public sealed class UpdaterRegistrations : UnityContainerExtension
{
    protected override void Initialize()
    {
        Container
            .RegisterSingleton<ISquirrelEventsHandler, UpdaterEventsHandler>()
            .RegisterSingleton<IUpdateSourceProvider, UpdateSourceProvider>()
            .RegisterSingleton<WindowsUpdater>()
            .RegisterSingleton<IUpdaterWindowDisplayer, UpdaterWindowDisplayer>()
            .RegisterType<IUpdaterWindowViewModel, UpdaterWindowViewModel>();
        Container.Resolve<ISquirrelEventsHandler>();
    }
}
