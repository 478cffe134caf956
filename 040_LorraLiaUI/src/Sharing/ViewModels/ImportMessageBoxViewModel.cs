using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ByteSizeLib;
using LorraLia.Loader.Shared.Api;
using LorraLia.Shared;
using LorraLia.Shared.Items;
using LorraLia.Shared.Services;
using LorraLia.Shared.Sharing;
using LorraLia.Shared.Sharing.Services;
using LorraLia.UI.AuraTree.Services;
using AuraFolderProperties = LorraLia.UI.AuraTree.ViewModels.AuraFolderProperties;
using LorraLia.UI.Core.Models;
using LorraLia.UI.Prism.Modularity;
using LorraLia.UI.Sync;
using Newtonsoft.Json.Linq;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using TordaLor.UI;

namespace LorraLia.UI.Sharing.ViewModels;

/// <summary>
/// Imports shared items: Content is a share link, a share id or the shared JSON itself; Download reads it (through
/// the share provider for a link or id), Import adds its items to the aura tree under new ids (the tree is read again
/// from the data folder).
/// </summary>
public sealed class ImportMessageBoxViewModel : DisposableReactiveObject, IImportMessageBoxViewModel
{
    private readonly IShareProvider shareProvider;
    private readonly EyeSharedServices sharedServices;
    private readonly IEyePropertiesFileAccessorV1<EyeItemProperties> fileAccessor;
    private readonly IConfigSerializer configSerializer;
    private readonly IEyeEntityFactory entityFactory;
    private readonly AuraFolderSyncService syncService;

    public ImportMessageBoxViewModel(
        IShareProvider shareProvider,
        EyeSharedServices sharedServices,
        IEyePropertiesFileAccessorV1<EyeItemProperties> fileAccessor,
        IConfigSerializer configSerializer,
        IEyeEntityFactory entityFactory,
        AuraFolderSyncService syncService,
        Lazy<IExceptionReportingService> problemReporter)
    {
        this.entityFactory = entityFactory;
        this.syncService = syncService;
        this.shareProvider = shareProvider;
        this.sharedServices = sharedServices;
        this.fileAccessor = fileAccessor;
        this.configSerializer = configSerializer;
        DownloadCommand = CommandWrapper.Create(() => Run(Download));
        ImportCommand = CommandWrapper.Create(() => Run(Import));
        ImportFromFileCommand = CommandWrapper.Create(() => Run(async () =>
        {
            Content = await File.ReadAllTextAsync(ImportPath);
            await Download();
        }));
        CloseCommand = CommandWrapper.Create(() =>
        {
            Content = null;
            AuraTree = null;
            ShareInfo = null;
            Error = null;
        });
        // The WPF side's problem reporter (049), taken when used.
        ReportProblemCommand = CommandWrapper.Create(async () => await Task.Run(() => problemReporter.Value.ReportProblem()));
    }

    public ICommandWrapper ImportCommand { get; }

    public ICommandWrapper DownloadCommand { get; }

    public ICommandWrapper CloseCommand { get; }

    public ICommandWrapper ImportFromFileCommand { get; }

    public ICommandWrapper ReportProblemCommand { get; }

    public string Content { get; set; }

    public string Name { get; set; }

    public string Error { get; private set; }

    public bool IsBusy { get; private set; }

    public bool Synchronize { get; set; }

    public bool HasPrivateAuras => ShareInfo?.IsPrivate == true;

    public bool SynchronizeAsLocalClone { get; set; }

    public AuraTreeConfig AuraTree { get; private set; }

    public int ConflictsCount => AuraTree?.AuraList.Keys.Count(x => sharedServices.ItemsById.Lookup(x.Value).HasValue) ?? 0;

    public ShareInfoMetadata ShareInfo { get; private set; }

    public string ImportPath { get; set; }

    public ByteSize ContentSize => ByteSize.FromBytes(ShareInfo?.ContentLength ?? 0);

    public int CurrentPage { get; set; }

    public Version AppVersion => IShareApi.ClientVersion;

    public override string ToString() => "Import";

    private async Task Download()
    {
        AuraTree = null;
        ShareInfo = null;
        var text = Content?.Trim() ?? throw new InvalidOperationException("Nothing to import: give a share link or id");
        IAuraProperties[] content;
        if (text.StartsWith('[') || text.StartsWith('{'))
        {
            content = configSerializer.Deserialize<IAuraProperties[]>(text);
            ShareInfo = new ShareInfoMetadata { ContentLength = text.Length };
        }
        else
        {
            var shareId = Uri.TryCreate(text, UriKind.Absolute, out var uri) && shareProvider.TryParse(uri, out var parsedId, out var revision)
                ? (parsedId, revision)
                : (new AuraShareId(text), null);
            var share = await shareProvider.GetShare(shareId.Item1, shareId.Item2);
            content = share.Content;
            ShareInfo = share;
        }

        var items = content.OfType<EyeItemProperties>().ToArray();
        var tree = new AuraTreeConfig { Version = AuraTreeConfig.CurrentVersion };
        foreach (var item in items)
        {
            tree.AuraList[new EyeItemId(item.Id)] = new EyeItemPropertiesSlim(JToken.Parse(configSerializer.Serialize(item)));
        }

        AuraTree = tree;
        Name = items.FirstOrDefault(x => string.IsNullOrEmpty(x.Path))?.Name ?? items.FirstOrDefault()?.Name;
    }

    private async Task Import()
    {
        if (AuraTree == null)
        {
            await Download();
        }

        var mapping = new Dictionary<string, string>();
        foreach (var slim in AuraTree!.AuraList.Values)
        {
            var item = configSerializer.Deserialize<EyeItemProperties>(slim.Token.ToString());
            var sharedId = item.Id;
            item.Id = mapping[sharedId] = item is AuraFolderProperties ? entityFactory.Next(AuraFolderProperties.IdPrefix) : entityFactory.Next();
            await fileAccessor.Save(sharedServices.AurasFolder, false, item);
        }

        sharedServices.Load();
        // A folder imported from a share with Synchronize follows that share (its .sync.json, AuraFolderSyncService).
        var root = AuraTree.AuraList.Keys.Select(x => sharedServices.ItemsById.Lookup(mapping[x.Value])).Where(x => x.HasValue).Select(x => x.Value)
            .OfType<EyeFolder>().FirstOrDefault(x => string.IsNullOrEmpty(x.Path));
        if (Synchronize && root != null && !string.IsNullOrEmpty(ShareInfo?.ShareId.Value))
        {
            await syncService.Subscribe(root, ShareInfo is LorraLia.Shared.Sharing.ShareInfo share ? share with { Content = null } : ShareInfo, SynchronizeAsLocalClone, mapping);
        }
        AuraTree = null;
        ShareInfo = null;
        Content = null;
    }

    private async Task Run(Func<Task> action)
    {
        IsBusy = true;
        try
        {
            Error = null;
            await action();
        }
        catch (Exception e)
        {
            Error = e.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }
}
