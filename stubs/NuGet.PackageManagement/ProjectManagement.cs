// Stand-in for the unserved 'NuGet.PackageManagement' package (NuGet.ProjectManagement part): a project that is a plain
// folder of extracted packages, and the context that carries the extraction settings. Written from LorraLia's callers.
using System.Threading;
using System.Threading.Tasks;
using NuGet.Common;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Protocol.Core.Types;

namespace NuGet.ProjectManagement
{
    /// <summary>
    /// Settings and log used while packages are installed into a project.
    /// </summary>
    public interface INuGetProjectContext
    {
        PackageExtractionContext PackageExtractionContext { get; set; }

        ILogger Logger { get; }
    }

    /// <summary>
    /// Project context that writes to the given logger.
    /// </summary>
    public class ConsoleProjectContext : INuGetProjectContext
    {
        public ConsoleProjectContext(ILogger logger)
        {
            Logger = logger ?? NullLogger.Instance;
        }

        public PackageExtractionContext PackageExtractionContext { get; set; }

        public ILogger Logger { get; }
    }

    /// <summary>
    /// Target of package installation.
    /// </summary>
    public abstract class NuGetProject
    {
        public abstract Task<bool> InstallPackageAsync(
            PackageIdentity packageIdentity,
            DownloadResourceResult downloadResourceResult,
            INuGetProjectContext nuGetProjectContext,
            CancellationToken token);
    }

    /// <summary>
    /// Installs packages by extracting them into a folder laid out by a package path resolver.
    /// </summary>
    public class FolderNuGetProject : NuGetProject
    {
        public FolderNuGetProject(string root, PackagePathResolver packagePathResolver)
        {
            Root = root;
            PackagePathResolver = packagePathResolver;
        }

        public string Root { get; }

        public PackagePathResolver PackagePathResolver { get; }

        public override async Task<bool> InstallPackageAsync(
            PackageIdentity packageIdentity,
            DownloadResourceResult downloadResourceResult,
            INuGetProjectContext nuGetProjectContext,
            CancellationToken token)
        {
            if (downloadResourceResult.Status != DownloadResourceResultStatus.Available || downloadResourceResult.PackageStream == null)
            {
                return false;
            }

            var extractionContext = nuGetProjectContext.PackageExtractionContext
                                    ?? new PackageExtractionContext(PackageSaveMode.Defaultv3, XmlDocFileSaveMode.None, clientPolicyContext: null, nuGetProjectContext.Logger);
            downloadResourceResult.PackageStream.Position = 0;
            var files = await PackageExtractor.ExtractPackageAsync(
                downloadResourceResult.PackageSource ?? Root,
                downloadResourceResult.PackageStream,
                PackagePathResolver,
                extractionContext,
                token).ConfigureAwait(false);
            return files != null;
        }
    }
}
