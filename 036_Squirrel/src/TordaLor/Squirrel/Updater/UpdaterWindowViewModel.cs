using System;
using System.Threading.Tasks;
using Squirrel;
using TordaLor.Scaffolding;

namespace TordaLor.Squirrel.Updater
{
    /// <summary>
    /// View model of the updater window: checks the update source for a newer release, then downloads and applies it
    /// into a new version folder; Status tells the outcome.
    /// </summary>
    internal sealed class UpdaterWindowViewModel : DisposableReactiveObject, IUpdaterWindowViewModel
    {
        private readonly WindowsUpdater updater;
        private UpdateInfo update;
        private string status;

        public UpdaterWindowViewModel(WindowsUpdater updater)
        {
            this.updater = updater;
            CheckForUpdatesCommand = CommandWrapper.Create(CheckForUpdates);
            ApplyUpdateCommand = CommandWrapper.Create(ApplyUpdate);
        }

        public string Status
        {
            get => status;
            private set => RaiseAndSetIfChanged(ref status, value);
        }

        public ICommandWrapper CheckForUpdatesCommand { get; }

        public ICommandWrapper ApplyUpdateCommand { get; }

        private async Task CheckForUpdates()
        {
            try
            {
                update = await updater.CheckForUpdates();
                Status = update.IsUpToDate ? $"Version {update.CurrentVersion} is up to date" : $"Version {update.FutureReleaseEntry.Version} is available";
            }
            catch (Exception e)
            {
                Status = $"Update check failed: {e.Message}";
            }
        }

        private async Task ApplyUpdate()
        {
            if (update is not { IsUpToDate: false })
            {
                await CheckForUpdates();
            }

            if (update is not { IsUpToDate: false })
            {
                return;
            }

            try
            {
                var folder = await updater.DownloadAndApply(update, x => Status = $"Downloading version {update.FutureReleaseEntry.Version}: {x}%");
                Status = $"Version {update.FutureReleaseEntry.Version} is installed in {folder}; it runs from the next start";
            }
            catch (Exception e)
            {
                Status = $"Update failed: {e.Message}";
            }
        }
    }
}
