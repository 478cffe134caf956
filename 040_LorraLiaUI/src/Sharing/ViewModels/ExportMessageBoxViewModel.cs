using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using AntDesign;
using ByteSizeLib;
using LorraLia.Blazor.Shared.Services;
using LorraLia.Loader.Shared.Api;
using LorraLia.Loader.Shared.Services;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using LorraLia.Shared.Sharing;
using LorraLia.Shared.Sharing.Services;
using LorraLia.UI.Core.Models;
using LorraLia.UI.Prism.Modularity;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using TordaLor.Modularity;
using TordaLor;
using TordaLor.Scaffolding;
using TordaLor.UI;

namespace LorraLia.UI.Sharing.ViewModels;

/// <summary>
/// Exports the item of the main window (Source: an aura, a tree or a folder with everything under it) as a share
/// through the share provider, to a file or to the clipboard (the content import reads back); the items keep their
/// places relative to the exported one. The clipboard and the problem reporter are the WPF side's, taken when used.
/// </summary>
public sealed class ExportMessageBoxViewModel : DisposableReactiveObject, IExportMessageBoxViewModel
{
    private readonly IShareProvider shareProvider;
    private readonly IEyeSharedServices sharedServices;
    private readonly IConfigSerializer configSerializer;
    private readonly IBlazorSaveFileDialog saveFileDialog;
    private readonly Lazy<IClipboardManager> clipboardManager;
    private readonly Lazy<IExceptionReportingService> problemReporter;
    private readonly ISubject<NotificationConfig> notifications = new Subject<NotificationConfig>();

    public ExportMessageBoxViewModel(
        IShareProvider shareProvider,
        IEyeSharedServices sharedServices,
        IConfigSerializer configSerializer,
        IBlazorSaveFileDialog saveFileDialog,
        Lazy<IClipboardManager> clipboardManager,
        Lazy<IExceptionReportingService> problemReporter,
        IBrowserAuthenticationService authenticationService)
    {
        this.shareProvider = shareProvider;
        this.sharedServices = sharedServices;
        this.configSerializer = configSerializer;
        this.saveFileDialog = saveFileDialog;
        this.clipboardManager = clipboardManager;
        this.problemReporter = problemReporter;
        ShareCommand = CommandWrapper.Create(() => ShareAndReport(null));
        UpdateShareCommand = CommandWrapper.Create(() => ShareAndReport(ShareInfo?.ShareId));
        FindLinkedAurasCommand = CommandWrapper.Create(() => MissingLinkedAuras = FindMissingLinkedAuras());
        SaveToFileCommand = CommandWrapper.Create(() => Run(SaveToFile));
        CopyToClipboardCommand = CommandWrapper.Create(() => Run(() =>
        {
            clipboardManager.Value.SetText(ToJson(AuraTree ?? throw new InvalidOperationException("Nothing to export")));
            return Task.CompletedTask;
        }));
        ReportProblemCommand = CommandWrapper.Create(async () => await Task.Run(() => problemReporter.Value.ReportProblem()));
        CloseCommand = CommandWrapper.Create(() => Source = null);

        this.WhenAnyValue(x => x.Source)
            .Subscribe(x =>
            {
                AuraTree = x == null ? null : ToTree(sharedServices, configSerializer, x);
                MissingLinkedAuras = Array.Empty<OverlayAuraProperties>();
                ShareInfo = null;
                PublicationUri = null;
                Error = null;
            })
            .AddTo(Anchors);
        authenticationService.WhenAnyValue(x => x.State)
            .Subscribe(x => IsAuthenticated = x?.Status == BrowserAuthenticationStatus.Authenticated)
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

    public OverlayAuraProperties[] MissingLinkedAuras { get; private set; } = Array.Empty<OverlayAuraProperties>();

    public ShareInfoMetadata ShareInfo { get; private set; }

    public bool HasMissingLinkedAuras => MissingLinkedAuras.Length > 0;

    public bool IsBusy { get; private set; }

    /// <summary>
    /// Whether the user is signed in with the loader.
    /// </summary>
    public bool IsAuthenticated { get; private set; }

    public ByteSize ContentSize => ByteSize.FromBytes(AuraTree?.AuraList.Values.Sum(x => x.Token.ToString().Length) ?? 0);

    public int CurrentPage { get; set; }

    public Version AppVersion => IShareApi.ClientVersion;

    public async Task<ShareInfoMetadata> Share(AuraTreeConfig dataToUpload, AuraShareId? shareId)
    {
        return await shareProvider.Update(new ShareInfo { ShareId = shareId ?? default, Content = ToContent(dataToUpload) });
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

    private async Task Run(Func<Task> action)
    {
        try
        {
            Error = null;
            await action();
        }
        catch (Exception e)
        {
            Error = e.Message;
        }
    }

    private IAuraProperties[] ToContent(AuraTreeConfig tree)
    {
        return tree.AuraList.Values.Select(x => configSerializer.Deserialize<IAuraProperties>(x.Token.ToString())).ToArray();
    }

    /// <summary>
    /// The shared content as the share server keeps it and import reads it from a file or the clipboard.
    /// </summary>
    private string ToJson(AuraTreeConfig tree) => configSerializer.Serialize(ToContent(tree));

    private async Task SaveToFile()
    {
        var tree = AuraTree ?? throw new InvalidOperationException("Nothing to export");
        saveFileDialog.Title = "Export";
        saveFileDialog.InitialFileName = $"{Source.Name}.json";
        saveFileDialog.Filter = "JSON|*.json";
        var file = await saveFileDialog.ShowDialog();
        if (file != null)
        {
            await System.IO.File.WriteAllTextAsync(file.FullName, ToJson(tree));
        }
    }

    /// <summary>
    /// The auras that the exported triggers and actions link to (IHasLinkedAuraIds) and that are not exported with them.
    /// </summary>
    private OverlayAuraProperties[] FindMissingLinkedAuras()
    {
        var exported = AuraTree?.AuraList.Keys.Select(x => x.Value).ToHashSet() ?? new();
        return exported
            .Select(x => sharedServices.ItemsById.Lookup(x))
            .Where(x => x.HasValue)
            .Select(x => x.Value.Properties)
            .OfType<AuraModelProperties>()
            .SelectMany(x => new[] { x.TriggerProperties, x.OnEnterActionProperties, x.WhileActiveActionProperties, x.OnExitActionProperties, x.CoresProperties, x.EnablingConditions?.TriggerProperties })
            .SelectMany(x => x ?? Array.Empty<PoeConfigMetadata<IAuraProperties>>())
            .Select(x => x.Value)
            .OfType<IHasLinkedAuraIds>()
            .SelectMany(x => x.LinkedAuraIds)
            .Where(x => !exported.Contains(x))
            .Distinct()
            .Select(x => sharedServices.ItemsById.Lookup(x))
            .Where(x => x.HasValue)
            .Select(x => x.Value.Properties)
            .OfType<OverlayAuraProperties>()
            .ToArray();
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
