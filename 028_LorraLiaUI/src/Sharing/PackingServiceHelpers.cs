/*
 * Static steps for building a shareable profile package on disk. They check a remote payload's
 * config version; copy an executable, readme and startup assets; save aura trees and folder-sync
 * settings into fixed subfolders of the profile directory; copy referenced binary resources; and
 * restore NuGet packages used by macros. Each step receives its directories and services as
 * arguments. The config map keyed by type is shared between steps: PrepareConfigs and
 * PrepareModulesConfig fill it through AddOrUpdateConfig, and SaveConfig writes it out, so those
 * must finish before saving.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using System.IO;
using System.Media;
using System.Text;
using LorraLia.FileNexus.Extensions;
using LorraLia.FileNexus.Services;
using LorraLia.OnTopReplica;
using LorraLia.OnTopReplica.Scaffolding;
using LorraLia.Repl.Nuget;
using LorraLia.Shared.Sharing;
using LorraLia.UI.AuraTree.Services;
using LorraLia.UI.Core.Models;
using LorraLia.UI.Core.Services;
using LorraLia.UI.Prism.Modularity;
using LorraLia.UI.Prism.Services;
using LorraLia.UI.Scaffolding;
using LorraLia.UI.ServicePrompt.ViewModels;
using LorraLia.UI.Sync;
using LorraLia.UI.Sync.Subscriptions;
using JetBrains.Annotations;
using Newtonsoft.Json;
using ReactiveUI;

namespace LorraLia.UI.Sharing;

public sealed partial class PackingServiceHelpers
{
    /// <summary>
    /// Deserializes the remote JSON only to read its version. A payload whose type lacks
    /// IHasVersion gets the default value, so it fails unless CurrentVersion equals that default. A
    /// TypeLoadException during deserialization is also reported as a version mismatch, and any
    /// other failure is wrapped as a validation error.
    /// </summary>
    public static void EnsureVersionCompatibility(IConfigSerializer configSerializer, string remoteJson)
    {
        Guard.ArgumentNotNull(configSerializer, nameof(configSerializer));
        Guard.ArgumentNotNullOrWhitespace(remoteJson, nameof(remoteJson));

        try
        {
            var remoteConfig = configSerializer.Deserialize(remoteJson);
            var version = remoteConfig is IHasVersion hasVersion ? hasVersion.Version : default;
            var actualVersion = AuraTreeConfig.CurrentVersion;
            if (version != actualVersion)
            {
                throw new PluginVersionMismatchException(version, actualVersion);
            }
        }
        catch (TypeLoadException e)
        {
            throw new PluginVersionMismatchException(e);
        }
        catch (Exception e) when (e is not PluginVersionMismatchException)
        {
            throw new PluginValidationException("Failed to validate package contents", e);
        }
    }
    
    /// <summary>
    /// Deletes the Icons folder under the HostCache subfolder of the target. The work is
    /// synchronous, and the returned task is already complete.
    /// </summary>
    public static Task RemoveIcons(DirectoryInfo targetDirectory)
    {
        DeleteDirectory(new DirectoryInfo(Path.Combine(targetDirectory.FullName, WellKnownDirectoryNames.HostCache, "Icons")));
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// The copy is named targetProcessName plus .exe, falling back to the source file's own name
    /// when that is blank; a blank name and source Tool.exe give Tool.exe in the target.
    /// FileMode.Create overwrites an existing file, and both streams close when the method returns.
    /// </summary>
    public static async Task<FileInfo> PackExecutable(
        DirectoryInfo targetDirectory,
        FileInfo executableFile,
        string targetProcessName)
    {
        if (string.IsNullOrWhiteSpace(targetProcessName))
        {
            targetProcessName = Path.GetFileNameWithoutExtension(executableFile.Name);
        }

        var newFile = Path.Combine(targetDirectory.FullName, $"{targetProcessName}.exe");
        await using var sourceFile = File.OpenRead(executableFile.FullName);
        await using var targetFile = File.Open(newFile, FileMode.Create);
        await sourceFile.CopyToAsync(targetFile);
        return targetFile.AsFileInfo();
    }

    /// <summary>
    /// Writes the description, or an empty string when it is null, as the package readme in UTF-8.
    /// PrepareStartupConfig writes CustomReadmeText to the same path, so whichever runs later
    /// decides the content.
    /// </summary>
    public static Task PrepareReadme(DirectoryInfo targetDirectory, ShareInfoMetadata metadata)
    {
        var readmeFile = Path.Combine(targetDirectory.FullName, WellKnownFileNames.Readme);
        File.WriteAllText(readmeFile, metadata.Description ?? "", Encoding.UTF8);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Copies the resources one after another, in list order, into the Files subfolder of the
    /// profile.
    /// </summary>
    public static async Task CopyResources(
        ILocalResourceRefStorage resourceStorage,
        DirectoryInfo targetProfileDirectory,
        IReadOnlyList<BinaryResourceInfo> resources)
    {
        var targetDirectory = new DirectoryInfo(Path.Combine(targetProfileDirectory.FullName, WellKnownDirectoryNames.Files));
        foreach (var resource in resources)
        {
            await resourceStorage.CopyTo(resource, targetDirectory);
        }
    }

    /// <summary>
    /// Rewrites the tree in place so that resources without a PackageId point at the local storage
    /// package, then copies every used resource into the package. The materialization handle is
    /// held by await using until the method ends, so it stays alive through the final CopyResources
    /// call.
    /// </summary>
    public static async Task CopyAuraTreeResources(
        IResourceRefMaterializationService materializationService,
        ILocalResourceRefStorage resourceStorage,
        DirectoryInfo targetProfileDirectory,
        AuraTreeConfig auraTree)
    {
        Guard.ArgumentNotNull(auraTree, nameof(auraTree));
        Guard.ArgumentNotNullOrEmpty(auraTree.AuraList, nameof(auraTree.AuraList));
        var resources = auraTree.AuraList.Values
            .SelectMany(iteratee => iteratee.EnumerateUsedProperties())
            .SelectMany(x => x.Metadata?.UsedResourceReferences ?? Array.Empty<BinaryResourceInfo>())
            .ToArray();
            
        // NOTE: Need to materialize external resource files because they do not have packageId before shipping
        var externalResources = resources.Where(x => x.PackageId == null).ToArray();
        await using var _ = await materializationService.Materialize(externalResources, CancellationToken.None);
        // Each external resource becomes a copy stamped with the storage PackageId. DistinctBy
        // keeps the first entry per ResourceId, so the dictionary gets no duplicate keys; two
        // package-less references to resource R become one entry R carrying the storage id.
        var externalResourceChanges = externalResources
            .Select(x => x.WithPackageId(resourceStorage.PackageId))
            .DistinctBy(x => x.ResourceId)
            .ToDictionary(x => x.ResourceId);
        foreach (var property in auraTree.AuraList.Values.SelectMany(x => x.EnumerateUsedProperties()))
        {
            // ReferenceMapping is rebuilt keyed by ResourceId. Null values are dropped, external
            // entries are swapped for their stamped copies, and all other entries are kept as they
            // are.
            property.ReferenceMapping = property.ReferenceMapping
                .Select(x => x.Value).Where(x => x != null)
                .Select(x => externalResourceChanges.GetValueOrDefault(x.ResourceId, x))
                .ToDictionary(x => x.ResourceId);
            // Iterating a ToArray snapshot lets the loop assign into the same dictionary. Only
            // entries with no PackageId that have a stamped copy are replaced; null values and
            // already packaged entries are skipped.
            foreach (var (key, value) in property.Properties.DictionaryResourceProperty.ToArray())
            {
                if (value == null || !(value.PackageId == null && externalResourceChanges.TryGetValue(value.ResourceId, out var externalResource)))
                {
                    continue;
                }
                property.Properties.DictionaryResourceProperty[key] = externalResource;
            }
        }
        // NOTE: This also drops materialization marker table of file name to resourceId locally so we're good

        
        var usedResources = resources
            .Select(x => externalResourceChanges.GetValueOrDefault(x.ResourceId, x))
            .Distinct()
            .Where(x => x.PackageId != null)
            .ToArray();
        // Copies the list built just above, which uses the stamped copies with duplicates removed
        // and leaves out any resource that still lacks a PackageId.
        await CopyResources(resourceStorage, targetProfileDirectory, usedResources);
    }

    /// <summary>
    /// Rejects an empty AuraList up front. Saves every aura concurrently into the Auras subfolder,
    /// optionally encrypted, and only after all saves complete copies the tree's storage container
    /// into the profile root.
    /// </summary>
    public static async Task PrepareAuraTreeConfig(
        DirectoryInfo targetProfileDirectory,
        IEyeItemPropertiesFileAccessorV1 fileManager,
        AuraTreeConfig auraTree,
        bool encrypt)
    {
        Guard.ArgumentNotNullOrEmpty(auraTree.AuraList, nameof(auraTree.AuraList));
        var targetDirectory = new DirectoryInfo(Path.Combine(targetProfileDirectory.FullName, WellKnownFileNames.Auras));
        await auraTree.AuraList.Values
            .Select(x => fileManager.SaveToFolder(targetDirectory, x, encrypt))
            .BlockTillAllCompleted();
            
        await auraTree.StorageContainer
            .AsRef()
            .CopyTo(targetProfileDirectory)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Builds a detached copy of each slim aura. A fresh EyeItemProperties is filled from the aura,
    /// then its metadata and single ResourceProperty are cleared. Its dictionary resource entries
    /// are then replaced with resources materialized through an instance from the factory. That
    /// factory instance is disposed when the method returns, while each per-aura materialization
    /// handle is disposed at the end of its loop pass, after conversion back to the slim model.
    /// </summary>
    public static async Task<IReadOnlyList<EyeItemPropertiesSlim>> PrepareDematerializedAuraTreeConfig(
        DirectoryInfo targetProfileDirectory,
        IReadOnlyList<EyeItemPropertiesSlim> auraTree,
        IConfigSerializer configSerializer,
        IResourceRefMaterializationService materializationService,
        IFactory<ICustomResourceRefMaterializationService, IResourceRefStorage> materializationServiceFactory)
    {
        await using var materializationServiceInstance = materializationServiceFactory.Create();

        var localTree = new List<EyeItemPropertiesSlim>();
        foreach (var aura in auraTree)
        {
            var localCopy = new EyeItemProperties();
            await localCopy.Update(aura, configSerializer, materializationService);
            localCopy.Metadata.Clear();
            localCopy.Properties.ResourceProperty = null;
            
            // Only the distinct non-null resources in the aura's ReferenceMapping are
            // materialized.
            var localResources = aura.ReferenceMapping.Values.Where(x => x != null).Distinct().ToArray();
            await using var _ = await materializationServiceInstance.Materialize(localResources, CancellationToken.None);
            // The dictionary is emptied before refilling, so only keys from the source aura's
            // dictionary end up in the copy.
            localCopy.Properties.DictionaryResourceProperty.SetItems(new Dictionary<string, BinaryResourceInfo>());
            foreach (var (key, value) in aura.Properties.DictionaryResourceProperty)
            {
                // An entry is swapped for the materialized resource with the same ResourceId when
                // one exists; otherwise the original value is kept.
                localCopy.Properties.DictionaryResourceProperty[key] = localResources.FirstOrDefault(x => x.ResourceId == value?.ResourceId) ?? value;
            }
            localTree.Add(localCopy.ToPersistableModel());
        }

        return localTree;
    }
    
    /// <summary>
    /// Overload for slim auras: converts each one back to EyeItemProperties and saves them
    /// concurrently into the Auras subfolder. Unlike the tree overload, it copies no storage
    /// container.
    /// </summary>
    public static async Task PrepareAuraTreeConfig(
        DirectoryInfo targetProfileDirectory,
        IEyeItemPropertiesFileAccessorV1 fileManager,
        IReadOnlyList<EyeItemPropertiesSlim> auraTree,
        bool encrypt)
    {
        Guard.ArgumentNotNullOrEmpty(auraTree, nameof(auraTree));
        var targetDirectory = new DirectoryInfo(Path.Combine(targetProfileDirectory.FullName, WellKnownFileNames.Auras));
        await auraTree
            .Select(x => fileManager.SaveToFolder(targetDirectory, x.ToEyeItemProperties(), encrypt))
            .BlockTillAllCompleted();
    }
    
    /// <summary>
    /// Saves a copy of the sync settings into the Sync subfolder with BaseTreeContainer removed and
    /// IsLocalClone cleared, then copies the container's contents there separately. The with
    /// expression makes a new record, so the caller's instance keeps its container and flag.
    /// </summary>
    public static async Task PrepareFolderSyncConfig(
        DirectoryInfo targetProfileDirectory,
        ISyncPropertiesFileAccessorV1 fileManager,
        AuraFolderSyncProperties properties)
    {
        Guard.ArgumentNotNull(properties, nameof(properties));
        Guard.ArgumentNotNull(properties.SubscriptionConfig, nameof(properties.SubscriptionConfig));
        var targetDirectory = new DirectoryInfo(Path.Combine(targetProfileDirectory.FullName, WellKnownFileNames.Sync));
        
        var baseTreeContainer = properties.BaseTreeContainer;
        properties = properties with { BaseTreeContainer = null, IsLocalClone = false };
        await fileManager.SaveToFolder(targetDirectory, properties);
            
        await baseTreeContainer
            .AsRef()
            .CopyTo(targetDirectory)
            .ConfigureAwait(false);
    }
    
    public static async Task CopyFolderSyncResources(
        IResourceRefMaterializationService materializationService,
        ILocalResourceRefStorage resourceStorage,
        DirectoryInfo targetProfileDirectory,
        AuraFolderSyncProperties properties)
    {
        // Only a subscription that embeds an aura tree has resources to copy; a share subscription
        // or a null config does nothing here.
        if (properties.SubscriptionConfig is AuraFolderValueSubscriptionConfig mainConfig)
        {
            await CopyAuraTreeResources(materializationService, resourceStorage, targetProfileDirectory, mainConfig.AuraTree);
        }
    }

    /// <summary>
    /// Every macro's NuGet package ids are passed as collected, duplicates included, to a resolver
    /// and loaded with no cancellation. The resolver uses the profile directory as its local
    /// package source and the optional cache directory. Cast throws if any macro is not a
    /// MacroConfig.
    /// </summary>
    public static async Task RestorePackages(
        IFactory<ICustomNuGetResolver, NuGetResolverArgs> nugetResolverFactory,
        DirectoryInfo targetProfileDirectory,
        AuraTreeConfig auraTree,
        DirectoryInfo? nugetCacheRootDirectory = null)
    {
        var packageIds = auraTree
            .MacroCollection.Values.Cast<MacroConfig>()
            .SelectMany(x => x.NugetPackages)
            .Select(x => x.NugetPackageId)
            .ToArray();
        var args = new NuGetResolverArgs
        {
            Category = NuGetCategory.UserScripts,
            NuGetCachedPath = nugetCacheRootDirectory?.FullName,
            LocalPackageSource = targetProfileDirectory.FullName,
            PackageIds = packageIds
        };
        await using var nugetResolver = nugetResolverFactory.Create(args);
        await nugetResolver.Load(default);
    }
    
    /// <summary>
    /// Deletes the profile directory only when it holds at least one file or subfolder; an empty
    /// directory is left in place.
    /// </summary>
    public static void CleanupProfileTempDirectory(DirectoryInfo targetProfileDirectory)
    {
        Guard.ArgumentNotNull(targetProfileDirectory, nameof(targetProfileDirectory));
        if (targetProfileDirectory.GetFiles().Length > 0 || targetProfileDirectory.GetDirectories().Length > 0)
        {
            DeleteDirectory(targetProfileDirectory);
        }
    }

    /// <summary>
    /// Saves every config in the map into the profile directory concurrently; the returned task
    /// finishes when all saves do.
    /// </summary>
    public static Task SaveConfig(
        IConfigProviderFromFile fromFileConfigProvider, 
        IDictionary<Type, IPoeEyeConfig> configsByType,
        DirectoryInfo targetProfileDirectory)
    {
        return configsByType.Values.Select(x => fromFileConfigProvider
            .Save(x, targetProfileDirectory.FullName))
            .BlockTillAllCompleted();
    }

    /// <summary>
    /// On a pool thread, replaces the stored AuraTreeConfig's AuraList with only the auras whose
    /// Parent is a TempNodeViewModel, keeping every other setting of that config. With aura A under
    /// such a node and aura B under A, only A is kept. The lookup by each aura's own key always
    /// succeeds, so the kept values are the original nodes.
    /// </summary>
    public static Task PrepareModulesConfig(
        IDictionary<Type, IPoeEyeConfig> configsByType,
        AuraTreeConfig auraTree,
        PackClientFeatureOverrides featureOverrides)
    {
        return Task.Run(() => AddOrUpdateConfig<AuraTreeConfig>(
            configsByType,
            existingConfig =>
            {
                var onlyFirstLevelAuras =
                    auraTree.AuraList.Select(x => x.Value.Parent is TempNodeViewModel ? x.Key : default(EyeItemId?))
                        .Where(x => x != null).ToDictionary(x => x!.Value,
                            x => auraTree.AuraList.TryGetValue(x!.Value, out var node) ? node : null);
                return existingConfig with { AuraList = new Dictionary<EyeItemId, EyeItemPropertiesSlim>(onlyFirstLevelAuras) };
            }));
    }

    /// <summary>
    /// Resets the Current and AllProfiles subfolders, removes .eascript files in the profile root
    /// and writes the startup command file. It writes each custom icon, splash, tray icon, password
    /// screen and readme only when its slot is Custom and the matching data is present. All work
    /// runs on a pool thread, so exceptions surface through the returned task.
    /// </summary>
    public static Task PrepareStartupConfig(
        DirectoryInfo targetProfileDirectory,
        string applicationName,
        PackStartupConfig startupConfig)
    {
        // Deletes the directory recursively if it exists, refreshes the cached DirectoryInfo state
        // and recreates it, so the caller gets an empty directory.
        static DirectoryInfo EnsureEmptyDirectory(DirectoryInfo directory)
        {
            if (directory.Exists)
            {
                directory.Delete(true);
            }

            directory.Refresh();
            directory.Create();

            return directory;
        }

        // Writes the stream as a compressed image, saved in BMP format as slot.bmp inside the
        // directory, overwriting any existing file.
        static void SaveCompressed(DirectoryInfo directory, string slot, Stream valueStream)
        {
            var fileName = Path.Combine(directory.FullName, $"{slot}.bmp");
            using var targetStream = new FileStream(fileName, FileMode.Create);
            using var image = OnTopReplicaImageHelpers.CopyAsCompressedImage(valueStream, 64);
            image.Save(targetStream, ImageFormat.Bmp);
        }

        // Overwrites the startup file with one comma-separated command per line. The splash URL
        // alias is written only when a custom splash exists; the other splash aliases are always
        // written, even with empty values. The applicationName check runs here, inside the pool
        // task.
        void GenerateStartupFile(DirectoryInfo targetDirectory, PackStartupConfig startupConfig)
        {
            Guard.ArgumentNotNullOrEmpty(applicationName, nameof(applicationName));
            var startupConfigFile = new FileInfo(Path.Combine(targetDirectory.FullName, WellKnownFileNames.Startup));
            using var writer = new StreamWriter(startupConfigFile.FullName, false);
            writer.WriteLine($"SetTitleMatchMode,2"); // Correct windows searcher compatible modes are 1 (exact) or 2 (partial match).
            writer.WriteLine($"SetControlDelay,0");
            writer.WriteLine($"ExecuteScriptFile,Config\\attach_overlay_statup.eascript");
            writer.WriteLine($"AliasFor,StartupLock,{startupConfig.StartupLockName}");
            if (startupConfig.HasCustomSplashScreen)
            {
                writer.WriteLine($"AliasFor,CustomSplashScreenUrl,{startupConfig.CustomSplashScreenUrl}");
            }
            writer.WriteLine($"AliasFor,CustomSplashOptions,{startupConfig.CustomSplashOptionsString}");
            writer.WriteLine($"AliasFor,CustomSplashText,{startupConfig.CustomSplashText}");
            writer.WriteLine($"AliasFor,CustomSplashTimeout,{startupConfig.CustomSplashTimeout}");
            writer.WriteLine($"AliasFor,ShareApplicationName,{applicationName}");
        }

        return Task.Run(() =>
        {
            var currentProfileDirectory = new DirectoryInfo(Path.Combine(targetProfileDirectory.FullName, WellKnownDirectoryNames.Current));
            var allProfilesDirectory = new DirectoryInfo(Path.Combine(targetProfileDirectory.FullName, WellKnownDirectoryNames.AllProfiles));

            foreach (var dir in EnsureEmptyDirectory(currentProfileDirectory)
                         .EnumerateDirectories())
            {
                dir.Delete(true);
            }
            foreach (var dir in EnsureEmptyDirectory(allProfilesDirectory)
                         .EnumerateDirectories())
            {
                dir.Delete(true);
            }
            // EnumerateFiles with a pattern searches only the top directory, so .eascript files in
            // subfolders are left alone.
            foreach (var file in targetProfileDirectory.EnumerateFiles("*.eascript"))
            {
                File.Delete(file.FullName);
            }
            
            GenerateStartupFile(targetProfileDirectory, startupConfig);

            // The custom app icon is saved in the profile root, named after the launcher's default
            // file name with an .ico extension.
            if (startupConfig.IconSlot == StartupIconSlot.Custom && startupConfig.HasCustomAppIcon)
            {
                var fileName = Path.Combine(targetProfileDirectory.FullName, $"{Path.GetFileNameWithoutExtension(WellKnownFileNames.LauncherDefaultFileName)}.ico");
                using var targetStream = new FileStream(fileName, FileMode.Create);
                startupConfig.CustomAppIconBytes.Save(targetStream);
            }

            if (startupConfig.SplashSlot == StartupSplashSlot.Custom && startupConfig.HasCustomSplashScreen)
            {
                SaveCompressed(targetProfileDirectory, WellKnownFileNames.StartupSplashxExeRelativeFilePath, startupConfig.CustomSplashBytes);
            }

            if (startupConfig.TrayIconSlot == TrayIconSlot.Custom && startupConfig.HasCustomTrayIcon)
            {
                var fileName = Path.Combine(targetProfileDirectory.FullName, $"{WellKnownFileNames.TrayIcon}");
                using var targetStream = new FileStream(fileName, FileMode.Create);
                startupConfig.CustomTrayIconIconBytes.Save(targetStream);
            }

            if (startupConfig.PasswordSlot == PackStartupPasswordSlot.Custom && startupConfig.HasCustomPasswordRequestSplashScreen)
            {
                SaveCompressed(targetProfileDirectory, WellKnownFileNames.PasswordPrompt, startupConfig.CustomPasswordRequestSplashBytes);
            }

            // Non-blank custom readme text overwrites the readme file, including one written
            // earlier by PrepareReadme.
            if (!string.IsNullOrWhiteSpace(startupConfig.CustomReadmeText))
            {
                var file = Path.Combine(targetProfileDirectory.FullName, WellKnownFileNames.Readme);
                File.WriteAllText(file, startupConfig.CustomReadmeText);
            }
        });
    }
    
    /// <summary>
    /// Applies pack overrides to the config map on a pool thread. The first-time guide is turned
    /// off; window, colour and decorator settings are copied from configOverrides; and updater
    /// settings are forced only for a redistributable client. A config missing from the map is
    /// created with defaults before the change. The map is mutated on that thread, so the caller
    /// should not use it until the task completes.
    /// </summary>
    public static Task PrepareConfigs(IDictionary<Type, IPoeEyeConfig> configsByType, PackConfigurationType configurationType, PackClientConfigOverrides configOverrides)
    {
        return Task.Run(() =>
        {
            AddOrUpdateConfig<UserInterfaceConfig>(configsByType, existingConfig => existingConfig with { ShowFirstTimeGuide = false });

            AddOrUpdateConfig<PrimaryWindowConfig>(
                configsByType,
                existingConfig => existingConfig with
                {
                    BackgroundSource = configOverrides.BackgroundImageSource,
                    CustomBackground = configOverrides.CustomBackgroundImage,
                    ShowInTaskbar = configOverrides.ShowInTaskbar,
                    ShowInToastNotifications = configOverrides.ShowInToastNotifications,
                    EnableFullscreenAllowListPopup = configOverrides.EnableFullscreenAllowListPopup,
                    AskToClosePrimaryApp = configOverrides.AskToClosePrimaryApp,
                    EnableFadeEffect = configOverrides.FadeOutOnClose,
                });

            AddOrUpdateConfig<UserInterfaceConfig>(configsByType, existingConfig => existingConfig with { ShowFirstTimeGuide = false });

            AddOrUpdateConfig<DashboardColorsConfig>(configsByType, existingConfig => existingConfig with
            {
                ColorHue1 = configOverrides.ColorHue1,
            });

            // Only redistributable clients get incremental updates with local changes blocked and
            // notify-only update checks; other configuration types keep whatever updater config is
            // stored.
            if (configurationType == PackConfigurationType.RedistributableClient)
            {
                AddOrUpdateConfig<UpdaterConfig>(
                    configsByType,
                    existingConfig => existingConfig with
                    {
                        IncrementalUpdatesEnabled = true,
                        PreventLocalAlterations = true,
                        RollbackIfSelectedAuraIsMissing = false,
                        GlobalCheckingPolicy = ShareUpdateCheckingPolicy.NotifyOnly
                    });
            }

            AddOrUpdateConfig<AuraDecoratorConfig>(
                configsByType,
                existingConfig => existingConfig with
                {
                    FadeInSpeedMilliseconds = configOverrides.FadeInSpeedMilliseconds,
                    FadeOutSpeedMilliseconds = configOverrides.FadeOutSpeedMilliseconds,
                    HighlightBorderSize= configOverrides.HighlightBorderSize,
                });
        });
    }
    
    /// <summary>
    /// Takes the stored config of type T, or a new T when the key is missing or holds another type,
    /// passes it through the mutator and stores the result under typeof(T). A null result throws
    /// ArgumentException before the assignment, so the previous entry stays untouched.
    /// </summary>
    public static void AddOrUpdateConfig<T>(IDictionary<Type, IPoeEyeConfig> configsByType, Func<T, T> mutator) where T : IPoeEyeConfig, new()
    {
        var config = configsByType.TryGetValue(typeof(T), out var conf) && conf is T typedConfig
            ? typedConfig
            : new T();
        configsByType[typeof(T)] = mutator(config) ?? throw new ArgumentException($"{nameof(mutator)} returned null for type {typeof(T).FullName}");
    }
}
