using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using LorraLia.Shared.Services;
using LorraLia.UI.AuraTree.Services;
using LorraLia.UI.Core.Models;
using TordaLor;
using TordaLor.IO;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Items;

/// <summary>
/// The aura tree of the program and what its items share. The tree is saved under the data folder, in
/// AurasFolderName (one directory a folder, one file an aura or behavior tree, see EyePropertiesFileAccessorV1);
/// Load reads it at the start, and each item is written again when its saved properties change.
/// </summary>
public sealed class EyeSharedServices : DisposableReactiveObject, IEyeSharedServices
{
    public const string AurasFolderName = "Auras";

    private static readonly IFluentLog Log = typeof(EyeSharedServices).PrepareLogger();

    private readonly SourceCache<IEyeItem, string> items = new(x => x.Id);
    private readonly IEyeEntityFactory entityFactory;
    private readonly IAuraTreeFileReaderWriterV1 readerWriter;
    private readonly IEyePropertiesFileAccessorV1<EyeItemProperties> fileAccessor;
    private readonly IClock clock;
    private readonly Dictionary<string, string> savedFolderPaths = new();
    private int pauseCount;
    private int busyCount;

    public EyeSharedServices(
        IAppArguments appArguments,
        IEyeEntityFactory entityFactory,
        IAuraObjectFactory auraObjectFactory,
        IAuraEventLoggingService eventLoggingService,
        IAuraTreeFileReaderWriterV1 readerWriter,
        IEyePropertiesFileAccessorV1<EyeItemProperties> fileAccessor,
        IClock clock)
    {
        this.entityFactory = entityFactory;
        this.readerWriter = readerWriter;
        this.fileAccessor = fileAccessor;
        this.clock = clock;
        AuraObjectFactory = auraObjectFactory;
        EventLoggingService = eventLoggingService;
        AurasFolder = new DirectoryInfo(Path.Combine(appArguments.AppDataDirectory, AurasFolderName));
        items.AddTo(Anchors);

        ItemsById = items.AsObservableCache().AddTo(Anchors);
        AurasById = items.Connect().Filter(x => x is IAura).Transform(x => (IAura) x).AsObservableCache().AddTo(Anchors);
        Auras = AurasById.Connect().RemoveKey().AsObservableList().AddTo(Anchors);
        Folders = items.Connect().Filter(x => x is IFolder).Transform(x => (IFolder) x).RemoveKey().AsObservableList().AddTo(Anchors);
        BehaviorTrees = items.Connect().Filter(x => x is IBehaviorTree).Transform(x => (IBehaviorTree) x).RemoveKey().AsObservableList().AddTo(Anchors);
        ModelsById = items.Connect().Transform(x => (IAuraObject) x)
            .Or(items.Connect().Filter(x => x is EyeAura).MergeManyChangeSets(x => ((EyeAura) x).Models.Connect()))
            .AsObservableCache()
            .AddTo(Anchors);

        items.Connect()
            .MergeMany(x => x.PropertiesChanges.Select(_ => x))
            .Subscribe(Save)
            .AddTo(Anchors);
        Disposable.Create(() => items.Items.ForEach(x => x.Dispose())).AddTo(Anchors);
    }

    /// <summary>
    /// Where the aura tree is saved: AurasFolderName under the data folder (--appDataDirectory).
    /// </summary>
    public DirectoryInfo AurasFolder { get; }

    public IObservableCache<IAura, string> AurasById { get; }

    public IObservableCache<IAuraObject, string> ModelsById { get; }

    public IObservableList<IFolder> Folders { get; }

    public IObservableList<IAura> Auras { get; }

    public IObservableList<IBehaviorTree> BehaviorTrees { get; }

    public IObservableCache<IEyeItem, string> ItemsById { get; }

    public IAuraObjectFactory AuraObjectFactory { get; }

    public IAuraEventLoggingService EventLoggingService { get; }

    public bool AppIsActive { get; private set; }

    public bool HasAlphaAccess { get; private set; }

    public bool IsPaused { get; private set; }

    public bool IsBusy { get; private set; }

    public IDisposable Pause()
    {
        IsPaused = Interlocked.Increment(ref pauseCount) > 0;
        return Disposable.Create(() => IsPaused = Interlocked.Decrement(ref pauseCount) > 0);
    }

    public IDisposable Busy()
    {
        IsBusy = Interlocked.Increment(ref busyCount) > 0;
        return Disposable.Create(() => IsBusy = Interlocked.Decrement(ref busyCount) > 0);
    }

    /// <summary>
    /// Reads the aura tree from AurasFolder; a missing or empty folder gives an empty tree. A directory is a folder
    /// (a .folder.json is written for one that has none), every readable file in it one of its items; an item
    /// stands where its file is. A file that cannot be read is left out (and left as it is).
    /// </summary>
    public void Load()
    {
        using var busy = Busy();
        var loaded = new List<IEyeItem>();
        AurasFolder.Refresh();
        if (AurasFolder.Exists)
        {
            foreach (var directory in AurasFolder.EnumerateDirectories("*", SearchOption.AllDirectories).Prepend(AurasFolder))
            {
                var path = Path.GetRelativePath(AurasFolder.FullName, directory.FullName).Replace('\\', '/');
                path = path == "." ? string.Empty : path;
                if (path.Length > 0)
                {
                    loaded.Add(LoadFolder(directory, path));
                }

                foreach (var file in directory.EnumerateFiles())
                {
                    if (file.Name is IAuraTreeFileReaderWriterV1.FolderPropertiesFileName or IAuraTreeFileReaderWriterV1.SyncPropertiesFileName
                        || !readerWriter.CanReadFromFile(new OSPath(file.FullName)))
                    {
                        continue;
                    }

                    try
                    {
                        var properties = readerWriter.ReadFromFile<EyeItemProperties>(new OSPath(file.FullName)).GetAwaiter().GetResult();
                        loaded.Add(entityFactory.Create<IEyeItem>(properties with { Path = path }));
                    }
                    catch (Exception e)
                    {
                        Log.Warn($"Failed to load {file.FullName}, it is left out", e);
                    }
                }
            }
        }

        Log.Info($"Loaded {loaded.Count} item(s) from {AurasFolder.FullName}");
        items.Edit(x =>
        {
            var previous = x.Items.ToArray();
            x.Clear();
            x.AddOrUpdate(loaded);
            previous.ForEach(y => y.Dispose());
        });
        savedFolderPaths.Clear();
        loaded.OfType<IFolder>().ForEach(x => savedFolderPaths[x.Id] = x.FullPath);
        UpdateParents();
    }

    public async Task<IAura> CreateAura()
    {
        var properties = new OverlayAuraProperties
        {
            Id = entityFactory.Next(),
            Name = "New Aura",
            Path = string.Empty,
            CreatedAt = clock.Now,
            IsLoaded = true,
        };
        var aura = entityFactory.Create<IAura>(properties);
        await fileAccessor.Save(AurasFolder, false, properties);
        items.AddOrUpdate(aura);
        UpdateParents();
        return aura;
    }

    public IEyeItem FindByPath(string rootPath, string path)
    {
        var fullPath = ResolvePath(rootPath, path);
        return items.Items.FirstOrDefault(x => string.Equals(x.FullPath, fullPath, StringComparison.OrdinalIgnoreCase));
    }

    public IAura FindAuraByPath(string rootPath, string path) => FindByPath(rootPath, path) as IAura;

    public IFolder FindFolderByPath(string rootPath, string path) => FindByPath(rootPath, path) as IFolder;

    public IBehaviorTree FindBehaviorTreeByPath(string rootPath, string path) => FindByPath(rootPath, path) as IBehaviorTree;

    /// <summary>
    /// A path that starts with "/" is taken from the root of the tree, any other from rootPath; "." and ".."
    /// segments are resolved.
    /// </summary>
    private static string ResolvePath(string rootPath, string path)
    {
        path = (path ?? string.Empty).Replace('\\', '/');
        var combined = path.StartsWith('/') ? path : $"{(rootPath ?? string.Empty).Replace('\\', '/')}/{path}";
        var segments = new List<string>();
        foreach (var segment in combined.Split('/', StringSplitOptions.RemoveEmptyEntries))
        {
            if (segment == "..")
            {
                if (segments.Count > 0)
                {
                    segments.RemoveAt(segments.Count - 1);
                }
            }
            else if (segment != ".")
            {
                segments.Add(segment);
            }
        }

        return string.Join('/', segments);
    }

    private IEyeItem LoadFolder(DirectoryInfo directory, string path)
    {
        var file = new OSPath(Path.Combine(directory.FullName, IAuraTreeFileReaderWriterV1.FolderPropertiesFileName));
        var exists = File.Exists(file.FullName);
        var properties = exists
            ? readerWriter.ReadFromFile<LorraLia.UI.AuraTree.ViewModels.AuraFolderProperties>(file).GetAwaiter().GetResult()
            : new LorraLia.UI.AuraTree.ViewModels.AuraFolderProperties { Id = entityFactory.Next(LorraLia.UI.AuraTree.ViewModels.AuraFolderProperties.IdPrefix), CreatedAt = clock.Now };
        var parentPath = path.Contains('/') ? path[..path.LastIndexOf('/')] : string.Empty;
        properties = properties with { Name = directory.Name, Path = parentPath };
        if (!exists)
        {
            fileAccessor.Save(AurasFolder, false, properties).GetAwaiter().GetResult();
        }

        return entityFactory.Create<IEyeItem>(properties);
    }

    private void UpdateParents()
    {
        var folders = items.Items.OfType<EyeFolder>().ToArray();
        foreach (var item in items.Items)
        {
            var parent = folders.FirstOrDefault(x => string.Equals(x.FullPath, item.Path, StringComparison.OrdinalIgnoreCase));
            switch (item)
            {
                case EyeAura aura:
                    aura.ParentFolder = parent;
                    break;
                case EyeFolder folder:
                    folder.ParentFolder = parent;
                    break;
                case EyeBehaviorTree tree:
                    tree.ParentFolder = parent;
                    break;
            }
        }
    }

    /// <summary>
    /// A renamed folder moves its directory, and the items under it their Path, to its new FullPath.
    /// </summary>
    private void MoveFolder(string savedPath, string fullPath)
    {
        Directory.Move(Path.Combine(AurasFolder.FullName, savedPath), Path.Combine(AurasFolder.FullName, fullPath));
        foreach (var item in items.Items.Where(x => x.Path == savedPath || x.Path.StartsWith(savedPath + "/")))
        {
            var path = fullPath + item.Path[savedPath.Length..];
            switch (item)
            {
                case EyeAura aura:
                    aura.Path = path;
                    break;
                case EyeFolder folder:
                    folder.Path = path;
                    savedFolderPaths[folder.Id] = folder.FullPath;
                    break;
                case EyeBehaviorTree tree:
                    tree.Path = path;
                    break;
            }
        }
    }

    private void Save(IEyeItem item)
    {
        try
        {
            if (item is IFolder && savedFolderPaths.TryGetValue(item.Id, out var savedPath) && savedPath != item.FullPath)
            {
                MoveFolder(savedPath, item.FullPath);
                savedFolderPaths[item.Id] = item.FullPath;
            }

            fileAccessor.Save(AurasFolder, false, (EyeItemProperties) item.Properties).GetAwaiter().GetResult();
        }
        catch (Exception e)
        {
            Log.Warn($"Failed to save {item}", e);
        }
    }
}
