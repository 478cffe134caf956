using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using AntDesign;
using ByteSizeLib;
using LorraLia.Loader.Shared.Api;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using LorraLia.Shared.Sharing;
using LorraLia.Shared.Sharing.Services;
using LorraLia.UI.Core.Models;
using LorraLia.UI.Prism.Modularity;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.UI.Sharing.ViewModels;

/// <summary>
/// Exports the item of the main window (Source: an aura, a tree or a folder with everything under it) as a share
/// through the share provider; the items keep their places relative to the exported one.
/// </summary>
public sealed class ExportMessageBoxViewModel : DisposableReactiveObject, IExportMessageBoxViewModel
{
    private readonly IShareProvider shareProvider;
    private readonly IEyeSharedServices sharedServices;
    private readonly IConfigSerializer configSerializer;
    private readonly ISubject<NotificationConfig> notifications = new Subject<NotificationConfig>();

    public ExportMessageBoxViewModel(IShareProvider shareProvider, IEyeSharedServices sharedServices, IConfigSerializer configSerializer)
    {
        this.shareProvider = shareProvider;
        this.sharedServices = sharedServices;
        this.configSerializer = configSerializer;
        ShareCommand = CommandWrapper.Create(() => ShareAndReport(null));
        UpdateShareCommand = CommandWrapper.Create(() => ShareAndReport(ShareInfo?.ShareId));
        FindLinkedAurasCommand = CommandWrapper.Create(() => throw new NotSupportedException("Linked auras are not looked up"));
        SaveToFileCommand = CommandWrapper.Create(() => throw new NotSupportedException("No file dialog"));
        CopyToClipboardCommand = CommandWrapper.Create(() => throw new NotSupportedException("No clipboard"));
        ReportProblemCommand = CommandWrapper.Create(() => throw new NotSupportedException("No problem reporter"));
        CloseCommand = CommandWrapper.Create(() => Source = null);

        this.WhenAnyValue(x => x.Source)
            .Subscribe(x =>
            {
                AuraTree = x == null ? null : ToTree(sharedServices, configSerializer, x);
                ShareInfo = null;
                PublicationUri = null;
                Error = null;
            })
            .AddTo(Anchors);
    }

    /// <summary>
    /// The item to export, set by the main window from its selection.
    /// </summary>
    public IEyeItem Source { get; set; }

    public string PublicationUri { get; set; }

    public string Error { get; private set; }

    public ICommandWrapper ShareCommand { get; }

    public ICommandWrapper UpdateShareCommand { get; }

    public IObservable<NotificationConfig> Notifications => notifications;

    public ICommandWrapper FindLinkedAurasCommand { get; }

    public ICommandWrapper SaveToFileCommand { get; }

    public ICommandWrapper CopyToClipboardCommand { get; }

    public ICommandWrapper CloseCommand { get; }

    public ICommandWrapper ReportProblemCommand { get; }

    public AuraTreeConfig AuraTree { get; set; }

    public OverlayAuraProperties[] MissingLinkedAuras { get; } = Array.Empty<OverlayAuraProperties>();

    public ShareInfoMetadata ShareInfo { get; private set; }

    public bool HasMissingLinkedAuras => MissingLinkedAuras.Length > 0;

    public bool IsBusy { get; private set; }

    public bool IsAuthenticated => false;

    public ByteSize ContentSize => ByteSize.FromBytes(AuraTree?.AuraList.Values.Sum(x => x.Token.ToString().Length) ?? 0);

    public int CurrentPage { get; set; }

    public Version AppVersion => IShareApi.ClientVersion;

    public async Task<ShareInfoMetadata> Share(AuraTreeConfig dataToUpload, AuraShareId? shareId)
    {
        var content = dataToUpload.AuraList.Values.Select(x => configSerializer.Deserialize<IAuraProperties>(x.Token.ToString())).ToArray();
        return await shareProvider.Update(new ShareInfo { ShareId = shareId ?? default, Content = content });
    }

    public override string ToString() => "Export";

    private async Task ShareAndReport(AuraShareId? shareId)
    {
        IsBusy = true;
        try
        {
            Error = null;
            ShareInfo = await Share(AuraTree ?? throw new InvalidOperationException("Nothing to export"), shareId);
            PublicationUri = ShareInfo.ShareUri?.ToString();
            notifications.OnNext(new NotificationConfig { Message = $"Shared as {PublicationUri}" });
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

    /// <summary>
    /// The item and, for a folder, every item under it; paths are made relative to the item's parent (also what the
    /// pack screen packs).
    /// </summary>
    internal static AuraTreeConfig ToTree(IEyeSharedServices sharedServices, IConfigSerializer configSerializer, IEyeItem root)
    {
        var items = sharedServices.ItemsById.Items
            .Where(x => x == root || root is IFolder && x.FullPath.StartsWith(root.FullPath + "/", StringComparison.OrdinalIgnoreCase))
            .ToArray();
        var tree = new AuraTreeConfig { Version = AuraTreeConfig.CurrentVersion };
        foreach (var item in items)
        {
            var properties = (EyeItemProperties) item.Properties;
            var path = (properties.Path ?? string.Empty).Length > (root.Path ?? string.Empty).Length
                ? properties.Path[(string.IsNullOrEmpty(root.Path) ? 0 : root.Path.Length + 1)..]
                : string.Empty;
            var token = JToken.Parse(configSerializer.Serialize(properties with { Path = path }));
            tree.AuraList[new EyeItemId(properties.Id)] = new EyeItemPropertiesSlim(token);
        }

        return tree;
    }
}
