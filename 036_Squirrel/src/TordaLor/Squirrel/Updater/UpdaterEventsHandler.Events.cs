using TordaLor.Modularity;

namespace TordaLor.Squirrel.Updater
{
    internal sealed partial class UpdaterEventsHandler
    {
        /// <summary>
        /// Handles the install, update, obsolete and uninstall arguments that the updater starts the
        /// application with (the process then exits) and its first run. The arguments are the ones the program
        /// was started with, as the start parsed them.
        /// </summary>
        private void HandleSquirrelAppEvents()
        {
            LogSquirrelAppEvents();
            HandleEventMethod(
                onInitialInstall: version => Log.Info($"Installed version {version}"),
                onAppUpdate: version => Log.Info($"Updated to version {version}"),
                onAppObsoleted: version => Log.Info($"Version {version} is obsolete"),
                onAppUninstall: version => Log.Info($"Uninstalling version {version}"),
                onFirstRun: () => Log.Info("First run after install"),
                args: (appArguments as AppArguments)?.Arguments);
        }
    }
}
