// Stand-in for the unserved 'NuGet.PackageManagement' package: the package manager that downloads a package from a feed
// (NuGet.Protocol) and installs it into a project, and its resolution settings (NuGet.Resolver). Written from LorraLia's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NuGet.Configuration;
using NuGet.Packaging.Core;
using NuGet.ProjectManagement;
using NuGet.Protocol.Core.Types;
using NuGet.Resolver;

namespace NuGet.PackageManagement
{
    /// <summary>
    /// Limits on the versions a resolution may move to; None leaves them free.
    /// </summary>
    [Flags]
    public enum VersionConstraints
    {
        None = 0,
    }

    /// <summary>
    /// How dependencies are chosen while installing.
    /// </summary>
    public class ResolutionContext
    {
        public ResolutionContext(DependencyBehavior dependencyBehavior, bool includePrelease, bool includeUnlisted, VersionConstraints versionConstraints)
        {
            DependencyBehavior = dependencyBehavior;
            IncludePrerelease = includePrelease;
            IncludeUnlisted = includeUnlisted;
            VersionConstraints = versionConstraints;
            SourceCacheContext = new SourceCacheContext();
        }

        public DependencyBehavior DependencyBehavior { get; }

        public bool IncludePrerelease { get; }

        public bool IncludeUnlisted { get; }

        public VersionConstraints VersionConstraints { get; }

        public SourceCacheContext SourceCacheContext { get; set; }
    }

    /// <summary>
    /// Downloads packages from the given feeds and installs them into a project.
    /// </summary>
    public class NuGetPackageManager
    {
        private readonly ISourceRepositoryProvider sourceRepositoryProvider;
        private readonly ISettings settings;
        private readonly string packagesFolderPath;

        public NuGetPackageManager(ISourceRepositoryProvider sourceRepositoryProvider, ISettings settings, string packagesFolderPath)
        {
            this.sourceRepositoryProvider = sourceRepositoryProvider ?? throw new ArgumentNullException(nameof(sourceRepositoryProvider));
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
            this.packagesFolderPath = packagesFolderPath ?? throw new ArgumentNullException(nameof(packagesFolderPath));
        }

        /// <summary>
        /// Installs the package from the first feed that has it: the primary one, then the secondary ones in order.
        /// Only DependencyBehavior.Ignore is done here (the package alone); dependencies are installed one by one by
        /// the callers.
        /// </summary>
        public async Task InstallPackageAsync(
            NuGetProject nuGetProject,
            PackageIdentity packageIdentity,
            ResolutionContext resolutionContext,
            INuGetProjectContext nuGetProjectContext,
            SourceRepository primarySourceRepository,
            IEnumerable<SourceRepository> secondarySources,
            CancellationToken token)
        {
            if (resolutionContext.DependencyBehavior != DependencyBehavior.Ignore)
            {
                throw new NotSupportedException($"Dependency behavior {resolutionContext.DependencyBehavior} is not supported, only {DependencyBehavior.Ignore}");
            }

            var sources = new[] { primarySourceRepository }.Concat(secondarySources ?? Enumerable.Empty<SourceRepository>()).Where(x => x != null).ToArray();
            var globalPackagesFolder = SettingsUtility.GetGlobalPackagesFolder(settings);
            var errors = new List<string>();
            foreach (var source in sources)
            {
                token.ThrowIfCancellationRequested();
                var downloadResource = await source.GetResourceAsync<DownloadResource>(token).ConfigureAwait(false);
                using var downloadResult = await downloadResource.GetDownloadResourceResultAsync(
                    packageIdentity,
                    new PackageDownloadContext(resolutionContext.SourceCacheContext),
                    globalPackagesFolder,
                    nuGetProjectContext.Logger,
                    token).ConfigureAwait(false);
                if (downloadResult.Status != DownloadResourceResultStatus.Available)
                {
                    errors.Add($"{source.PackageSource.Source}: {downloadResult.Status}");
                    continue;
                }

                if (await nuGetProject.InstallPackageAsync(packageIdentity, downloadResult, nuGetProjectContext, token).ConfigureAwait(false))
                {
                    return;
                }
                errors.Add($"{source.PackageSource.Source}: not installed into {packagesFolderPath}");
            }

            throw new InvalidOperationException($"Package {packageIdentity} was not found in any source: {string.Join(", ", errors)}");
        }
    }
}
