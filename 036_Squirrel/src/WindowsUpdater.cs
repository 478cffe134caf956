using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Windows.Media.Animation;
using Squirrel;
using Microsoft.Win32;

#pragma warning disable CA2007
#pragma warning disable CS4014
#pragma warning disable CS8826

// ReSharper disable All
#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 618
#pragma warning disable 649
#pragma warning disable 693
#pragma warning disable 1057
#pragma warning disable 1591
#pragma warning disable 1998

namespace TordaLor.Squirrel.Updater
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using TordaLor.Modularity;

    /// <summary>
    /// The program's updater: checks the chosen update source (IUpdateSourceProvider) for a release above the running
    /// version (IAppArguments.Version), downloads its package and applies it into a new version folder. The program runs
    /// from an "app-&lt;version&gt;" folder of its install root, so the install root is the folder above the program's.
    /// </summary>
    internal sealed class WindowsUpdater
    {
        private readonly IUpdateSourceProvider updateSourceProvider;
        private readonly IAppArguments appArguments;

        public WindowsUpdater(IUpdateSourceProvider updateSourceProvider, IAppArguments appArguments)
        {
            this.updateSourceProvider = updateSourceProvider;
            this.appArguments = appArguments;
        }

        public string RootDirectory => Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

        public Task<UpdateInfo> CheckForUpdates()
        {
            return CreateManager().CheckForUpdate();
        }

        /// <summary>
        /// Downloads the newer release of the check and applies it; returns the new version folder.
        /// </summary>
        public async Task<string> DownloadAndApply(UpdateInfo updateInfo, Action<int> progress)
        {
            var manager = CreateManager();
            await manager.DownloadReleases(updateInfo.FutureReleaseEntry ?? throw new InvalidOperationException($"Version {updateInfo.CurrentVersion} is up to date"), progress);
            return manager.ApplyReleases(updateInfo);
        }

        private UpdateManager CreateManager()
        {
            var source = updateSourceProvider.UpdateSource ?? throw new InvalidOperationException("The update settings name no valid update source");
            return new UpdateManager(source.Uri, Version.Parse(appArguments.Version), RootDirectory, new CredentialedFileDownloader(null));
        }
    }
}
