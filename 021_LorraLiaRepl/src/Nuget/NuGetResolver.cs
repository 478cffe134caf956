/*
 * Downloads NuGet packages into a local folder and turns them, together with their dependencies,
 * into compiler metadata references or lists of asset folders for the REPL.
 * ResolvePackageDependencies walks the dependency graph breadth-first and gives each package a
 * PackageResolutionContext that picks which of the two feeds to try first. ResolveReferences and
 * ResolvePackageFolders then install any package whose folder is missing, choose the best `lib`
 * framework folder, and load its DLLs or list its folders. A single semaphore serializes those two
 * entry points, and ResolveReferences caches its result per root reference. The overloads without
 * a framework argument use DefaultFramework.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.Versioning;
using LorraLia.Repl.Scaffolding;
using LorraLia.Repl.Services;
using FluentValidation;
using Microsoft.CodeAnalysis;
using NuGet.Common;
using NuGet.Configuration;
using NuGet.Frameworks;
using NuGet.PackageManagement;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Packaging.Signing;
using NuGet.ProjectManagement;
using NuGet.Protocol;
using NuGet.Protocol.Core.Types;
using NuGet.Resolver;
using NuGet.Versioning;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Nuget;

internal sealed partial class NuGetResolver : DisposableReactiveObjectWithLogger, ICustomNuGetResolver, INuGetResolver
{
    /// <summary>
    /// Read once from this assembly's TargetFrameworkAttribute and used here only for logging. If
    /// the attribute is absent, the throw happens in the type initializer, so the first use of the
    /// class fails with a TypeInitializationException.
    /// </summary>
    private static readonly string TargetFramework = typeof(NuGetResolver).Assembly
        .GetCustomAttributes(true)
        .OfType<TargetFrameworkAttribute>()
        .Select(x => x.FrameworkName)
        .FirstOrDefault() ?? throw new ApplicationException($"Failed to get target framework attribute, current assembly: {Assembly.GetExecutingAssembly()}");
    
    /// <summary>
    /// Feed used first for public packages and as the fallback feed for internal ones. The next
    /// field is the reverse: first for internal packages and the fallback for public ones.
    /// </summary>
    private static readonly string DefaultPackageSource = "https://api.nuget.org/v3/index.json";
    private static readonly string DefaultLorraLiaPackageSource = "https://packages.vendor.example/v3/index.json";
    /// <summary>
    /// Framework used by every overload that takes no NuGetFramework, both for dependency lookup
    /// and for choosing a `lib` folder.
    /// </summary>
    private static readonly NuGetFramework DefaultFramework = NuGetFramework.Parse("net8-windows7");
    /// <summary>
    /// Used only to build the `runtimes/&lt;rid&gt;` path next to the chosen lib folder in
    /// ResolvePackageFolders.
    /// </summary>
    private static readonly string DefaultRuntimeIdentifier = "win-x64";

    /// <summary>
    /// Failed is set only when the feed returned no dependency info for an internal package. A
    /// non-internal package in that state makes the walk throw instead.
    /// </summary>
    private enum ResolutionStatus
    {
        Success,
        Failed
    }

    /// <summary>
    /// Per-package state for one dependency walk: the identity, the feeds to use and the outcome.
    /// ResolutionStatus starts as Success, because it is the first enum member and so the default
    /// value.
    /// </summary>
    private sealed record PackageResolutionContext
    {
        private readonly NuGetResolver resolver;

        /// <summary>
        /// Every flag and feed choice is computed once here from the identity. Only
        /// ResolutionStatus changes after construction.
        /// </summary>
        public PackageResolutionContext(NuGetResolver resolver, PackageIdentity packageIdentity)
        {
            this.resolver = resolver;
            PackageIdentity = packageIdentity;
            PackageReference = new CsharpPackageReference(PackageIdentity.Id, PackageIdentity.Version.ToString());
            IsInternalSdkPackage = PackageReference.IsLorraLiaSdkReference();
            // A package is internal if it is an SDK reference, an LorraLia reference, or its id
            // starts with one of the two prefixes, compared without case.
            IsInternalPackage = IsInternalSdkPackage || PackageReference.IsLorraLiaReference() || IsLorraLiaPackage(packageIdentity);
            // The two feeds are swapped by kind. An internal package is fetched from the internal
            // feed with the public feed as fallback, and any other package the other way round.
            Repository = IsInternalPackage ? resolver.primaryLorraLiaRepository : resolver.primaryRepository;
            SecondaryRepository = IsInternalPackage ? resolver.primaryRepository : resolver.primaryLorraLiaRepository;
        }

        public PackageIdentity PackageIdentity { get; }

        public SourceRepository Repository { get; } 
        
        public SourceRepository SecondaryRepository { get; } 
        
        public bool IsInternalPackage { get; }
        
        public bool IsInternalSdkPackage { get; }

        public ResolutionStatus ResolutionStatus { get; set; }

        public CsharpPackageReference PackageReference { get; }
        
        private static bool IsLorraLiaPackage(PackageIdentity packageIdentity)
        {
            return
                packageIdentity.Id.StartsWith("LorraLia", StringComparison.OrdinalIgnoreCase) ||
                packageIdentity.Id.StartsWith("TordaLor", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Shared by every dependency lookup, so repeated queries within the process can reuse its HTTP
    /// cache.
    /// </summary>
    private readonly SourceCacheContext nugetCache;
    private readonly DirectoryInfo packagesDirectory;
    private readonly ISettings settings;
    private readonly NuGetProject nugetProject;
    private readonly NuGetPackageManager packageManager;
    private readonly SourceRepositoryProvider sourceRepositoryProvider;
    private readonly SourceRepository primaryRepository;
    private readonly SourceRepository primaryLorraLiaRepository;
    private readonly INuGetProjectContext projectContext;
    private readonly ResolutionContext resolutionContext;
    private readonly PackagePathResolver packagePathResolver;
    /// <summary>
    /// Capacity 1, used as an async lock by ResolvePackageFolders and ResolveReferences. It is not
    /// reentrant, so code running while it is held must not call either of those methods again.
    /// </summary>
    private readonly SemaphoreSlim mutex = new(1);
    /// <summary>
    /// Keyed only by the root reference passed to ResolveReferences. The value holds the references
    /// of the root and all its resolved dependencies, so a second call for the same root does no
    /// network or disk work.
    /// </summary>
    private readonly Dictionary<CsharpPackageReference, IReadOnlyList<PortableExecutableReference>> metadataCache 
        = new();
    
    public NuGetResolver(NuGetResolverArgs args)
    {
        Log.Info($"Nuget target framework: {TargetFramework}");
        // Only NugetCache (the packages directory) is validated, and it must be non-empty.
        new InlineValidator<NuGetResolverArgs>
            {
                // An empty path fails here with a ValidationException before any field is set.
                v => v.RuleFor(x => x.NugetCache).NotEmpty()
            }
            .ValidateAndThrow(args);

        packagesDirectory = new DirectoryInfo(args.NugetCache);
        Log.Info($"Nuget cache will be @ {packagesDirectory} (exists: {Directory.Exists(packagesDirectory.FullName)})");
        var fluentLogger = new FluentToNuGetLogger(Log);
        // Settings are loaded with the packages directory as root, so a NuGet.Config there or in a
        // parent folder can affect sources and behaviour.
        settings = Settings.LoadDefaultSettings(packagesDirectory.FullName);
        packagePathResolver = new PackagePathResolverV3(packagesDirectory.FullName, useSideBySidePaths: true);
        // Temporary downloads go to a `.cache` folder next to the packages directory, not inside
        // it.
        nugetCache = new SourceCacheContext
        {
            GeneratedTempFolder = Path.Combine(packagesDirectory.FullName, "..", ".cache"),
        };
        // Installs go into a plain folder, laid out by packagePathResolver. ToDirectoryInfo uses
        // the same resolver to predict a package's folder, which is how callers tell whether it is
        // already installed.
        nugetProject = new FolderNuGetProject(packagesDirectory.FullName, packagePathResolver);
        var extractionContext = new PackageExtractionContext(PackageSaveMode.Defaultv3, XmlDocFileSaveMode.Compress, clientPolicyContext: null, fluentLogger);
        projectContext = new ConsoleProjectContext(fluentLogger){PackageExtractionContext = extractionContext};
        // Dependencies are ignored on install, prerelease versions are allowed and unlisted ones
        // are not. Each package is installed alone, and the dependency graph is walked by
        // ResolvePackageDependencies instead.
        resolutionContext = new ResolutionContext(DependencyBehavior.Ignore, true, false, VersionConstraints.None);
        var packageProviders = new List<Lazy<INuGetResourceProvider>>();
        // Only the V3 protocol providers are registered, so both feeds must be V3 service indexes.
        packageProviders.AddRange(Repository.Provider.GetCoreV3()); // Add v3 API support
        sourceRepositoryProvider = new SourceRepositoryProvider(settings, packageProviders);
        
        // Both repositories are built through the provider created above, so they share its
        // settings and resource providers.
        primaryRepository = sourceRepositoryProvider.CreateRepository(new PackageSource(DefaultPackageSource));
        primaryLorraLiaRepository = sourceRepositoryProvider.CreateRepository(new PackageSource(DefaultLorraLiaPackageSource));
        packageManager = new NuGetPackageManager(sourceRepositoryProvider, settings, packagesDirectory.FullName);
    }
    
    /// <summary>
    /// Same as the framework overload, using DefaultFramework. It does not take the mutex and does
    /// not download anything.
    /// </summary>
    public Task<IReadOnlyList<CsharpPackageReference>> ResolvePackageWithDependencies(
        CsharpPackageReference packageReference, 
        CancellationToken cancellationToken = default)
    {
        return ResolvePackageWithDependencies(packageReference, DefaultFramework, cancellationToken);
    }
    
    public Task<IReadOnlyList<DirectoryInfo>> ResolvePackageFolders(
        CsharpPackageReference packageReference, 
        CancellationToken cancellationToken = default)
    {
        return ResolvePackageFolders(packageReference, DefaultFramework, cancellationToken);
    }

    /// <summary>
    /// Returns the same cached list as ResolveReferences, typed as the base MetadataReference.
    /// </summary>
    public async Task<IReadOnlyList<MetadataReference>> Resolve(CsharpPackageReference packageReference,
        CancellationToken cancellationToken = default)
    {
        return await ResolveReferences(packageReference, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }
    
    public Task<IReadOnlyList<PortableExecutableReference>> ResolveReferences(CsharpPackageReference packageReference, CancellationToken cancellationToken = default)
    {
        return ResolveReferences(packageReference, DefaultFramework, cancellationToken);
    }
    
    /// <summary>
    /// Returns one reference per visited package in breadth-first order, with the root first. This
    /// includes internal packages whose lookup failed, because those are not removed from the walk.
    /// </summary>
    public async Task<IReadOnlyList<CsharpPackageReference>> ResolvePackageWithDependencies(
        CsharpPackageReference packageReference, 
        NuGetFramework targetFramework, 
        CancellationToken cancellationToken = default)
    {
        Log.WithSuffix($"PackageRef {packageReference}")
            .Debug($"Resolving package dependencies: {packageReference}");
        var resolutionContexts = await ResolvePackageDependencies(packageReference, targetFramework, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        return resolutionContexts.Select(x => x.PackageReference).ToArray();
    }

    public async Task<IReadOnlyList<DirectoryInfo>> ResolvePackageFolders(
        CsharpPackageReference packageReference, 
        NuGetFramework targetFramework, 
        CancellationToken cancellationToken = default)
    {
        var logger = Log.WithSuffix($"PackageRef {packageReference}");
        // Held until the finally block, so concurrent calls for any packages run one after
        // another.
        await mutex.WaitAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        try
        {
            // SDK references yield no folders at all and are never downloaded.
            if (packageReference.IsLorraLiaSdkReference())
            {
                logger.Debug($"Package is considered internal LorraLia SDK, skipping directories resolution {packageReference}");
                return Array.Empty<DirectoryInfo>();
            }

            // Only the root package is checked and installed here. Unlike ResolveReferences, its
            // dependencies are not walked.
            var packageDirectory = GetPackageDirectory(packageReference);
            if (!Directory.Exists(packageDirectory.FullName))
            {
                logger.Debug($"Downloading package: {packageReference}");
                // This overload always uses the public feed first and the internal feed as
                // fallback, whatever the package id.
                await DownloadAndExtractPackageAsync(ToPackageIdentity(packageReference), cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            }

            // A package with no `lib` items gives an empty result. A package with `lib` items but
            // no usable framework throws from TryGetPackageLibFolder.
            if (!TryGetPackageLibFolder(logger, packageDirectory, targetFramework, out var libFolder)) return Array.Empty<DirectoryInfo>();
            // Two levels up from the lib folder is the package root. For example,
            // `<pkg>/lib/net6.0` becomes `<pkg>/runtimes/win-x64`.
            var runtimeLibrariesFolder = GetPackageRuntimeLibrariesFolder(logger, libFolder, DefaultRuntimeIdentifier);

            // Each existing folder is returned together with all of its subfolders, at any depth.
            // A folder that does not exist, such as a missing runtimes folder, contributes
            // nothing.
            var result = new []{libFolder, runtimeLibrariesFolder}
                .Where(x => x.Exists)
                .SelectMany(x => new[] { x }.Concat(x.GetDirectories("*", SearchOption.AllDirectories)))
                .Distinct()
                .ToArray();

            // An empty result is only logged, and the empty array is still returned.
            if (result.Length == 0)
            {
                logger.Warn($"Failed to find even one package folder for {packageReference}, candidates: {new{libFolder, runtimeLibrariesFolder}}");
            }
            return result;
        }
        finally
        {
            mutex.Release();
        }
    }
    
    /// <summary>
    /// Resolves the whole graph, installs each missing package through its own context's feed
    /// order, and loads the DLLs from each package's chosen lib folder. A failure for a
    /// non-internal package throws, and then nothing is cached.
    /// </summary>
    public async Task<IReadOnlyList<PortableExecutableReference>> ResolveReferences(
        CsharpPackageReference packageReference,
        NuGetFramework targetFramework,
        CancellationToken cancellationToken = default)
    {
        var logger = Log.WithSuffix($"PackageRef {packageReference}");
        await mutex.WaitAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        try
        {
            // A hit returns at once, and the finally block still releases the mutex.
            if (metadataCache.TryGetValue(packageReference, out var cachedMetadata))
            {
                return cachedMetadata;
            }

            logger.Debug($"Resolving un-cached package and its dependencies, target framework: {targetFramework}");
            // Throws if any non-internal package cannot be resolved from its feeds. Failed
            // internal packages come back marked Failed.
            var resolutionContexts = await ResolvePackageDependencies(packageReference, targetFramework, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            var allReferences = new List<PortableExecutableReference>();
            foreach (var resolutionContext in resolutionContexts)
            {
                // Failed contexts contribute no package files. Whether an internal one throws
                // depends on the lookup below.
                if (resolutionContext.ResolutionStatus == ResolutionStatus.Failed)
                {
                    if (resolutionContext.IsInternalPackage)
                    {
                        logger.Debug($"Package is considered to be internal: {resolutionContext}");
                        // The package id is used as the assembly name, so the lookup only works
                        // when the assembly is named like the package.
                        var assemblyName = new AssemblyName(resolutionContext.PackageIdentity.Id);
                        logger.Debug($"Trying to resolve assembly from app domain: {assemblyName}");
                        // If nothing is found, an SDK package is let through silently, and any
                        // other internal package throws NuGetResolverException. When something is
                        // found, it is only logged and is not added to the result list.
                        var resolvedMetadata = MetadataReferencesCache.Instance.ResolveOrDefault(assemblyName);
                        if (resolvedMetadata == null)
                        {
                            if (resolutionContext.IsInternalSdkPackage)
                            {
                                logger.Debug($"Package is considered to be internal SDK package: {resolutionContext}");
                            }
                            else
                            {                                
                                logger.Warn($"Failed to resolve internal package/dependencies from app domain: {resolutionContext}");
                                throw new NuGetResolverException($"Failed to resolve internal package/dependencies from app domain: {resolutionContext.PackageIdentity}");
                            }
                        } 
                        else 
                        {
                            logger.Debug($"Resolved internal package reference: {resolvedMetadata}");
                        }
                    }
                    else
                    {
                        logger.Warn($"Failed to resolve the package/dependencies: {resolutionContext}");
                        throw new NuGetResolverException($"Failed to resolve package/dependencies: {resolutionContext.PackageIdentity}");
                    }
                }
                else
                {
                    // The folder location is derived from the identity. An existing folder is
                    // treated as already installed, and its content is not checked.
                    var packageDirectory = GetPackageDirectory(resolutionContext.PackageIdentity);
                    if (!Directory.Exists(packageDirectory.FullName))
                    {
                        logger.Debug($"Downloading package: {resolutionContext}");
                        // This goes through the context overload, so the feed order matches the
                        // one used to resolve this package's dependencies.
                        await DownloadAndExtractPackageAsync(resolutionContext, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                    }

                    logger.Debug($"Loading package metadata from {packageDirectory.FullName}");
                    // Package folders that yield no loadable DLLs add nothing, but do not fail the
                    // call.
                    var references = await GetMetadataReferences(packageDirectory, targetFramework, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                    allReferences.AddRange(references);
                }
            }
            
            // Stored only after every package succeeded, so a failed call is retried in full next
            // time.
            metadataCache[packageReference] = allReferences;
            return allReferences;
        }
        finally
        {
            mutex.Release();
        }
    }
    
    /// <summary>
    /// Loads every DLL under the package's best-matching lib folder. Files that fail to load are
    /// logged and skipped, so the result can be shorter than the file list.
    /// </summary>
    public async Task<IReadOnlyList<PortableExecutableReference>> GetMetadataReferences(DirectoryInfo packageDirectory, NuGetFramework targetFramework,
        CancellationToken cancellationToken = default)
    {
        // Unlike the resolve methods, this does not download anything. The folder must already
        // exist.
        if (!Directory.Exists(packageDirectory.FullName))
        {
            throw new DirectoryNotFoundException($"Package directory does not exist @ {packageDirectory.FullName}");
        }
        
        // Empty when the package has no `lib` items. Throws when it has `lib` items but no
        // compatible framework folder.
        var assemblyFiles = GetPackageAssemblies(Log, packageDirectory, targetFramework);
        if (!assemblyFiles.Any())
        {
            Log.Warn($"Package does not contain any assembly files @ {packageDirectory}");
            return Array.Empty<PortableExecutableReference>();
        }

        var references = new List<PortableExecutableReference>();
        foreach (var assemblyFile in assemblyFiles)
        {
            try
            {
                Log.Debug($"Trying to load assembly metadata from file {assemblyFile.FullName} ({assemblyFile.Length}b)");
                var metadata = MetadataReferencesFactory.CreateMetadataReference(assemblyFile);
                references.Add(metadata);
            }
            catch (Exception ex)
            {
                // The exception is swallowed so that one bad file does not discard the references
                // already loaded from the other files.
                Log.Warn($"Failed to create metadata from file {assemblyFile}", ex);
            }
        }

        return references;
    }

    /// <summary>
    /// Only computes the expected install path under the packages directory. The folder may not
    /// exist.
    /// </summary>
    internal DirectoryInfo GetPackageDirectory(PackageIdentity packageIdentity)
    {
        return ToDirectoryInfo(packageIdentity);
    }
    
    internal DirectoryInfo GetPackageDirectory(CsharpPackageReference packageReference)
    {
        return ToDirectoryInfo(packageReference);
    }
    
    /// <summary>
    /// Searches only the public feed, including prerelease packages, and returns at most the first
    /// 20 hits.
    /// </summary>
    public async Task<IReadOnlyList<IPackageSearchMetadata>> FindPackagesAsync(
        string searchTerm, 
        CancellationToken cancellationToken = default)
    {
        // A new repository is created on each call instead of reusing primaryRepository, so it
        // does not use the provider or settings built in the constructor.
        var sourceRepository = Repository.Factory.GetCoreV3(DefaultPackageSource);
        var logger = Log.WithSuffix($"NugetSearch {searchTerm}");
        var packageLogger = new FluentToNuGetLogger(logger);
        var searchResource = await sourceRepository.GetResourceAsync<PackageSearchResource>(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        var filter = new SearchFilter(includePrerelease: true);
        logger.Debug("Querying repository");
        var packages = (await searchResource.SearchAsync(searchTerm, filter, skip: 0, take: 20, packageLogger, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)).ToArray();
        logger.Debug($"Found {packages.Length} packages");
        return packages;
    }

    /// <summary>
    /// Installs one package, without its dependencies because of resolutionContext. Public feed
    /// first, internal feed as fallback, regardless of the package id.
    /// </summary>
    internal async Task DownloadAndExtractPackageAsync(PackageIdentity packageIdentity, CancellationToken cancellationToken = default)
    {
        var logger = Log.WithSuffix($"{new { packageIdentity.Id, packageIdentity.Version }}");
        logger.Info($"Downloading package {packageIdentity}");
        await packageManager.InstallPackageAsync(
            nugetProject,
            packageIdentity,
            resolutionContext,
            projectContext,
            primaryRepository,
            secondarySources: new[] {primaryLorraLiaRepository},
            cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }
    
    /// <summary>
    /// Same install as the identity overload, but with the feed order chosen by the context, so
    /// internal packages try the internal feed first.
    /// </summary>
    private async Task DownloadAndExtractPackageAsync(PackageResolutionContext packageResolutionContext, CancellationToken cancellationToken = default)
    {
        var logger = Log.WithSuffix($"{new { packageResolutionContext.PackageIdentity.Id, packageResolutionContext.PackageIdentity.Version }}");
        logger.Info($"Downloading package {packageResolutionContext.PackageIdentity} from {packageResolutionContext.Repository}");
        await packageManager.InstallPackageAsync(
            nugetProject,
            packageResolutionContext.PackageIdentity,
            resolutionContext,
            projectContext,
            packageResolutionContext.Repository,
            secondarySources: new[] {packageResolutionContext.SecondaryRepository},
            cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }
    
    /// <summary>
    /// Parses folder names such as `net6.0` and returns the short folder name of the nearest
    /// compatible one. For example, with `net6.0` and `netstandard2.0` available and a `net8.0`
    /// target, it returns `net6.0`. It throws when none is compatible.
    /// </summary>
    internal static string GetBestFrameworkMatch(IEnumerable<string> availableFrameworks, NuGetFramework framework)
    {
        var reducer = new FrameworkReducer();
        var frameworks = availableFrameworks.Select(NuGetFramework.ParseFolder);
        var bestMatch = reducer.GetNearest(framework, frameworks)!;

        if (bestMatch == null)
        {
            throw new InvalidOperationException("No compatible framework found.");
        }
        
        return bestMatch.GetShortFolderName();
    }
    
    /// <summary>
    /// Breadth-first walk starting from the root. Each dequeued context asks its own first feed for
    /// dependency info, pins each dependency to a concrete version and enqueues it. Only the first
    /// feed is asked here, and the secondary feed is used only when installing.
    /// </summary>
    private async Task<IReadOnlyList<PackageResolutionContext>> ResolvePackageDependencies(
        CsharpPackageReference packageReference, 
        NuGetFramework framework,
        CancellationToken cancellationToken)
    {
        var logger = Log.WithSuffix($"DependencyResolver {packageReference}");
        var resolvedPackages = new List<PackageResolutionContext>();
        var toProcess = new Queue<PackageResolutionContext>();
        var packageLogger = new FluentToNuGetLogger(logger);
        var rootPackage = ToPackageIdentity(packageReference);
        // The root is converted with ToPackageIdentity, so a reference without an id or version
        // throws ArgumentException before any network call.
        toProcess.Enqueue(new PackageResolutionContext(this, rootPackage));

        // At most one DependencyInfoResource is fetched per feed URI in a single walk, which in
        // practice means two, because there are two feeds.
        var dependencyResourcesCache = new Dictionary<Uri, DependencyInfoResource>();
        while (toProcess.Count > 0)
        {
            var currentPackage = toProcess.Dequeue();
            // A context equal to one already visited is skipped. This keeps cycles and shared
            // dependencies from being processed again, and keeps the result free of such repeats.
            if (resolvedPackages.Contains(currentPackage))
            {
                continue;
            }
            // Added before its lookup, so even a context that later turns Failed stays in the
            // returned list.
            resolvedPackages.Add(currentPackage);
            
            logger.Debug($"Resolving dependencies for package {currentPackage}");
            var sourceUri = currentPackage.Repository.PackageSource.SourceUri;
            if (!dependencyResourcesCache.TryGetValue(sourceUri, out var dependencyResource))
            {
                logger.Debug($"Resolving resolution resource from {currentPackage.Repository}");
                dependencyResource = await currentPackage.Repository.GetResourceAsync<DependencyInfoResource>(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                dependencyResourcesCache[sourceUri] = dependencyResource;
            }
            logger.Debug($"Using resource {dependencyResource}");
            // Dependency groups are chosen for the given framework. Null means the package is not
            // found on this feed.
            var dependencyInfo = await dependencyResource.ResolvePackage(
                    currentPackage.PackageIdentity,
                    framework,
                    nugetCache,
                    packageLogger,
                    cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);

            if (dependencyInfo == null)
            {
                currentPackage.ResolutionStatus = ResolutionStatus.Failed;
                // An internal package that is not found is kept as Failed, its dependencies are
                // not explored, and the walk goes on. Any other package aborts the whole walk.
                if (currentPackage.IsInternalPackage)
                {
                    logger.Debug($"Package {currentPackage} is considered to be internal app package, skipping further resolution for it");
                    continue;
                }
                throw new InvalidOperationException($"Failed to resolve dependencies for {currentPackage} from {currentPackage.Repository}");
            }

            foreach (var dependency in dependencyInfo.Dependencies)
            {
                // Only the lowest version in the allowed range is pinned. For a range like [2.1.0,
                // 3.0.0) this gives 2.1.0, so the chosen versions never depend on what the feed
                // currently offers. A range with no lower bound takes the lowest matching version
                // that the current feed offers.
                var dependencyVersion = dependency.VersionRange.MinVersion;
                if (dependencyVersion == null)
                {
                    // Candidates come from the current package's feed, not from the feed the
                    // dependency itself would prefer.
                    var candidates = await dependencyResource.ResolvePackages(
                            dependency.Id,
                            framework,
                            nugetCache,
                            packageLogger,
                            cancellationToken)
                        .ConfigureAwait(continueOnCapturedContext: false);
                    dependencyVersion = candidates
                        .Select(x => x.Version)
                        .Where(x => dependency.VersionRange.Satisfies(x))
                        .OrderBy(x => x)
                        .FirstOrDefault() ?? throw new InvalidOperationException($"Failed to find any version of dependency {dependency} for {currentPackage} from {currentPackage.Repository}");
                }
                // Each new context picks its own feeds from its own id, so a public package can
                // still pull in internal dependencies and the reverse.
                var dependencyReference = new PackageIdentity(dependency.Id, dependencyVersion);
                toProcess.Enqueue(new PackageResolutionContext(this, dependencyReference));
            }
        }

        // The count includes Failed internal packages.
        logger.Debug($"Resolved {resolvedPackages.Count} packages for {packageReference}");
        return resolvedPackages;
    }
    
    /// <summary>
    /// Joins the packages directory with the folder name the path resolver gives for this id and
    /// version.
    /// </summary>
    private DirectoryInfo ToDirectoryInfo(PackageIdentity packageReference)
    {
        var directoryInfo = new DirectoryInfo(Path.Combine(packagesDirectory.FullName, packagePathResolver.GetPackageDirectoryName(packageReference)));
        return directoryInfo;
    }
    
    /// <summary>
    /// Parses the version string with NuGetVersion, which throws on an empty or malformed version.
    /// </summary>
    private DirectoryInfo ToDirectoryInfo(CsharpPackageReference packageReference)
    {
        return ToDirectoryInfo(new PackageIdentity(packageReference.Id, new NuGetVersion(packageReference.Version)));
    }

    /// <summary>
    /// Both checks fail fast with a message. A version that is present but unparsable still throws,
    /// from the NuGetVersion constructor.
    /// </summary>
    private static PackageIdentity ToPackageIdentity(CsharpPackageReference packageReference)
    {
        if (string.IsNullOrEmpty(packageReference.Id))
        {
            throw new ArgumentException($"Package reference must contain Id");   
        }

        if (string.IsNullOrEmpty(packageReference.Version))
        {
            throw new ArgumentException($"Packages without version are not supported: {packageReference}");
        }
        return new PackageIdentity(packageReference.Id, new NuGetVersion(packageReference.Version));
    }

    /// <summary>
    /// Only builds the path, and the folder may not exist. The log argument is not used.
    /// </summary>
    private static DirectoryInfo GetPackageRuntimeLibrariesFolder(IFluentLog log, DirectoryInfo libFolder, string runtimeIdentifier)
    {
        return new DirectoryInfo(Path.GetFullPath(Path.Combine(libFolder.FullName, $"../../runtimes/{runtimeIdentifier}")));
    }
    
    /// <summary>
    /// Picks the `lib` folder to load from. First the nearest compatible framework, then the `any`
    /// group, then the highest .NET Framework version. It returns false only when the package has
    /// no `lib` items, and throws when none of these steps gives an existing folder.
    /// </summary>
    private static bool TryGetPackageLibFolder(IFluentLog log, DirectoryInfo packageDirectory, NuGetFramework framework, [NotNullWhen(true)] out DirectoryInfo? libFolder)
    {
        using var packageReader = new PackageFolderReader(packageDirectory);
        // PackageFolderReader reads the package's own files on disk, so the package must already
        // be extracted.
        var libGroups = packageReader.GetLibItems().ToArray();
        if (libGroups.Length == 0)
        {
            log.Debug($"Package @ {packageDirectory.FullName} does not have 'lib' assets - probably analyzer/build-time package");
            libFolder = default;
            return false;
        }
        
        var frameworkGroups = libGroups.ToDictionary(x => x.TargetFramework, x => x);
        log.Debug($"Package frameworks @ {packageDirectory.FullName}:\n\t{frameworkGroups.Keys.DumpToTable("\n\t")}");
        // Null when no group is compatible with the target. For example, a package that ships only
        // `net45` and `net461` gets no match for a .NET Core target.
        var framweworkMatch = new FrameworkReducer().GetNearest(framework, frameworkGroups.Keys);
        // This is a fallback to the group with no specific framework, used only when the
        // nearest-match search found nothing.
        if (framweworkMatch == null && frameworkGroups.TryGetValue(NuGetFramework.AnyFramework, out var anyFrameworkMatch))
        {
            framweworkMatch = anyFrameworkMatch.TargetFramework;
        }
        if (framweworkMatch == null)
        {
            // In the example above, this picks `net461`, because groups are sorted by version in
            // descending order and the first one wins. A warning is logged, because .NET Framework
            // assemblies may not load on the current runtime.
            var legacyMatch = frameworkGroups
                .Where(x => x.Key.Framework == ".NETFramework")
                .OrderByDescending(x => x.Key.Version)
                .ToArray();
            if (legacyMatch.Any())
            {
                var first = legacyMatch.First();
                framweworkMatch = first.Key;
                log.Warn($"Using legacy dotnet framework for the package {packageDirectory.Name}: {framweworkMatch}\n\t{legacyMatch.Select(x => x.Key).DumpToTable("\n\t")}");
            }
        }
        // Reached only when there is no compatible group, no `any` group and no .NET Framework
        // group.
        if (framweworkMatch == null)
        {
            log.Warn($"Failed to find compatible framework, package directory: {packageDirectory}, target framework: {framework}, frameworkGroups: {string.Join(", ", frameworkGroups.Keys)}");
            throw new InvalidOperationException($"No compatible framework found for the package {packageDirectory.FullName}");
        }
            
        // The short folder name is combined with `lib`, for example `<pkg>/lib/net6.0`.
        var libRootFolder = Path.Combine(packageDirectory.FullName, "lib");
        var libFolders = new List<string>
        {
            Path.Combine(libRootFolder, framweworkMatch.GetShortFolderName()),
        };
        // For the `any` match, the `lib` root itself is also a candidate, and it is tried after
        // the named folder.
        if (framweworkMatch == NuGetFramework.AnyFramework)
        {
            libFolders.Add(libRootFolder);
        }
        // The first candidate folder that exists wins, in list order.
        var firstDirectory = libFolders
            .Select(x => new { DirectoryInfo = new DirectoryInfo(x), IsExists = Directory.Exists(x) })
            .Where(x => x.IsExists)
            .FirstOrDefault();
        // A matching framework group without a matching folder on disk throws, instead of
        // returning false.
        if (firstDirectory == null)
        {
            throw new DirectoryNotFoundException($"Failed to find framework directory in {packageDirectory}, target framework: {framweworkMatch}");
        }

        libFolder = firstDirectory.DirectoryInfo;
        return true;
    }
    
    /// <summary>
    /// Returns every DLL under the chosen lib folder, including subfolders. It is empty only when
    /// the package has no `lib` items.
    /// </summary>
    private static IReadOnlyList<FileInfo> GetPackageAssemblies(
        IFluentLog log, 
        DirectoryInfo packageDirectory,
        NuGetFramework framework)
    {
        if (!TryGetPackageLibFolder(log, packageDirectory, framework, out var libFolder))
        {
            return Array.Empty<FileInfo>();
        }
        return libFolder!.GetFiles("*.dll", SearchOption.AllDirectories);
    }
}
