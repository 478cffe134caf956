namespace TordaLor.Squirrel.Updater
{
    internal sealed partial class UpdaterEventsHandler
    {
        /// <summary>
        /// Handles the install, update, obsolete and uninstall arguments that the updater starts the
        /// application with (the process then exits) and its first run.
        /// </summary>
        private void HandleSquirrelAppEvents()
        {
            LogSquirrelAppEvents();
            HandleEventMethod(
                onInitialInstall: version => Log.Info($"Installed version {version}"),
                onAppUpdate: version => Log.Info($"Updated to version {version}"),
                onAppObsoleted: version => Log.Info($"Version {version} is obsolete"),
                onAppUninstall: version => Log.Info($"Uninstalling version {version}"),
                onFirstRun: () => Log.Info("First run after install"));
        }
    }
}
