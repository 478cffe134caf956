using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LorraLia.Blazor.Shared.Services;
using LorraLia.DefaultAuras.Actions.ExecuteAura;
using LorraLia.DefaultAuras.Actions.WaitForAura;
using LorraLia.DefaultAuras.Triggers.Default;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using LorraLia.UI.MainWindow.ViewModels;
using LorraLia.UI.Sharing.Services;
using LorraLia.UI.Sharing.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging.Abstractions;
using ShareServer;
using TordaLor.Blazor.Prism;
using TordaLor.Blazor.Services;
using TordaLor;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using TordaLor.UI;
using Unity;
using Xunit;

namespace LorraLia.Tests.UI;

/// <summary>
/// The export and import screens of the main window over the share server stand-in, and import links handed on
/// through the program's IPC pipe.
/// </summary>
public sealed class SharingTests : IAsyncLifetime
{
    private readonly string root = Path.Combine(Path.GetTempPath(), "LorraLiaTests", Guid.NewGuid().ToString("N"));
    private string address;
    private LocalShareServer server;

    public async Task InitializeAsync()
    {
        using (var listener = new TcpListener(IPAddress.Loopback, 0))
        {
            listener.Start();
            address = $"http://127.0.0.1:{((IPEndPoint) listener.LocalEndpoint).Port}";
        }

        server = await LocalShareServer.StartAsync(address, Path.Combine(root, "shares"));
    }

    public async Task DisposeAsync()
    {
        await server.DisposeAsync();
        Directory.Delete(root, true);
    }

    [Fact]
    public async Task AnAuraExportedFromTheMainWindowIsImportedWithItsTriggersAndActions()
    {
        string link;
        using (var container = Start("sharing"))
        {
            var aura = await container.Resolve<IEyeSharedServices>().CreateAura();
            var factory = container.Resolve<IAuraObjectFactory>();
            aura.Model.Triggers.Add(factory.CreateModel<IAuraTrigger>(new DefaultTriggerProperties { TriggerValue = true }));
            aura.Model.OnEnterActions.Add(factory.CreateModel<IAuraAction>(new ExecuteAuraActionProperties()));
            var mainWindow = container.Resolve<MainWindowViewModel>();
            mainWindow.AuraTree.SelectedItem = mainWindow.AuraTree.FindNode(aura);
            var export = container.Resolve<IExportMessageBoxViewModel>();

            await export.ShareCommand.ExecuteAsync();

            Assert.Null(export.Error);
            link = export.PublicationUri;
            Assert.StartsWith(address, link);
        }

        using (var container = Start("receiving"))
        {
            var import = container.Resolve<IImportMessageBoxViewModel>();
            import.Content = link;
            await import.DownloadCommand.ExecuteAsync();
            Assert.Contains("New Aura: 1 item(s)", await Render(container, import));

            await import.ImportCommand.ExecuteAsync();

            var aura = Assert.Single(container.Resolve<IEyeSharedServices>().Auras.Items);
            Assert.Equal(true, Assert.IsType<DefaultTriggerProperties>(Assert.Single(aura.Model.Triggers.Items).Properties).TriggerValue);
            Assert.IsType<ExecuteAuraActionProperties>(Assert.Single(aura.Model.OnEnterActions.Items).Properties);
        }
    }

    [Fact]
    public async Task ALinkHandedOnByASecondStartReachesTheImportScreenWhichReportsAnUnknownShare()
    {
        using var container = Start("receiving");
        var import = container.Resolve<IImportMessageBoxViewModel>();
        var link = $"{address}/share/nosuchshare";

        Assert.True(ImportLinkListener.TryHandOn(container.Resolve<IAppArguments>(), new[] { link }));
        for (var i = 0; i < 200 && (import.Error == null || import.IsBusy); i++)
        {
            await Task.Delay(50);
        }

        Assert.Equal(link, import.Content);
        Assert.Contains("Share nosuchshare was not found", await Render(container, import));
        Assert.Null(import.AuraTree);
    }

    [Fact]
    public async Task AFolderImportedToFollowItsShareGetsItsItemsBackWhenSynchronized()
    {
        Directory.CreateDirectory(Path.Combine(root, "sharing", "Auras", "Shared"));
        string link;
        using (var container = Start("sharing"))
        {
            var services = container.Resolve<IEyeSharedServices>();
            var export = container.Resolve<ExportMessageBoxViewModel>();
            var folder = services.Folders.Items.Single();
            var aura = (LorraLia.Shared.Items.EyeAura) await services.CreateAura();
            aura.Path = folder.FullPath;
            export.Source = folder;
            await export.ShareCommand.ExecuteAsync();
            link = export.PublicationUri;
        }

        using (var container = Start("receiving"))
        {
            var import = container.Resolve<IImportMessageBoxViewModel>();
            import.Content = link;
            import.Synchronize = true;
            await import.ImportCommand.ExecuteAsync();
            var services = container.Resolve<IEyeSharedServices>();
            var auraId = services.Auras.Items.Single().Id;
            File.Delete(Directory.GetFiles(Path.Combine(root, "receiving", "Auras"), auraId + ".json", SearchOption.AllDirectories).Single());
            container.Resolve<LorraLia.Shared.Items.EyeSharedServices>().Load();
            Assert.Empty(services.Auras.Items);

            var mainWindow = container.Resolve<MainWindowViewModel>();
            mainWindow.AuraTree.SelectedItem = mainWindow.AuraTree.FindNode(services.Folders.Items.Single());
            var editor = mainWindow.FolderEditor;
            Assert.Contains("Follows share", await BlazorScreen.RenderAsync<LorraLia.UI.Sync.AuraFolderSyncComponent>(container, new Dictionary<string, object> { { "DataContext", editor } }));
            await editor.SynchronizeCommand.ExecuteAsync();

            Assert.Null(editor.Error);
            Assert.Equal(auraId, Assert.Single(services.Auras.Items).Id);
        }
    }

    [Fact]
    public async Task AnAuraSavedToAFileIsReadBackByTheImportScreen()
    {
        var file = new FileInfo(Path.Combine(root, "export.json"));
        using (var container = Start("sharing"))
        {
            container.RegisterInstance<IBlazorSaveFileDialog>(new SaveFileDialogStandIn { LastFile = file });
            var export = container.Resolve<ExportMessageBoxViewModel>();
            var aura = await container.Resolve<IEyeSharedServices>().CreateAura();
            aura.Model.Triggers.Add(container.Resolve<IAuraObjectFactory>().CreateModel<IAuraTrigger>(new DefaultTriggerProperties { TriggerValue = true }));
            export.Source = aura;

            await export.SaveToFileCommand.ExecuteAsync();
            Assert.Null(export.Error);
        }

        using (var container = Start("receiving"))
        {
            var import = container.Resolve<IImportMessageBoxViewModel>();
            import.ImportPath = file.FullName;
            await import.ImportFromFileCommand.ExecuteAsync();
            await import.ImportCommand.ExecuteAsync();

            var aura = Assert.Single(container.Resolve<IEyeSharedServices>().Auras.Items);
            Assert.Equal(true, Assert.IsType<DefaultTriggerProperties>(Assert.Single(aura.Model.Triggers.Items).Properties).TriggerValue);
        }
    }

    [Fact]
    public async Task AnAuraCopiedToTheClipboardIsShownByTheImportScreenFromIt()
    {
        using var container = Start("sharing");
        var clipboard = new ClipboardStandIn();
        container.RegisterInstance<IClipboardManager>(clipboard);
        var export = container.Resolve<ExportMessageBoxViewModel>();
        export.Source = await container.Resolve<IEyeSharedServices>().CreateAura();

        await export.CopyToClipboardCommand.ExecuteAsync();
        var import = container.Resolve<IImportMessageBoxViewModel>();
        import.Content = clipboard.GetText();
        await import.DownloadCommand.ExecuteAsync();

        Assert.Equal("New Aura", import.Name);
    }

    [Fact]
    public async Task TheExportScreenFindsTheLinkedAurasThatAreNotExported()
    {
        using var container = Start("sharing");
        var services = container.Resolve<IEyeSharedServices>();
        var linked = await services.CreateAura();
        var aura = await services.CreateAura();
        aura.Model.OnEnterActions.Add(container.Resolve<IAuraObjectFactory>().CreateModel<IAuraAction>(new ExecuteAuraActionProperties
        {
            EvaluatorProperties = AuraEvaluatorProperties.FromObsoleteAuraIds(new[] { linked.Id }, AuraEvaluatorOperationMode.All)
        }));
        var export = container.Resolve<IExportMessageBoxViewModel>();
        ((ExportMessageBoxViewModel) export).Source = aura;

        await export.FindLinkedAurasCommand.ExecuteAsync();

        Assert.Equal(linked.Id, Assert.Single(export.MissingLinkedAuras).Id);
        Assert.Contains("Linked auras not exported", await Render(container, export));
    }

    [Fact]
    public async Task TheExportScreenFindsTheAuraAWaitForAuraActionLinks()
    {
        using var container = Start("sharing");
        var services = container.Resolve<IEyeSharedServices>();
        var linked = await services.CreateAura();
        var aura = await services.CreateAura();
        aura.Model.OnEnterActions.Add(container.Resolve<IAuraObjectFactory>().CreateModel<IAuraAction>(new WaitForAuraActionProperties
        {
            EvaluatorProperties = AuraEvaluatorProperties.FromObsoleteAuraIds(new[] { linked.Id }, AuraEvaluatorOperationMode.All)
        }));
        var export = container.Resolve<IExportMessageBoxViewModel>();
        ((ExportMessageBoxViewModel) export).Source = aura;

        await export.FindLinkedAurasCommand.ExecuteAsync();

        Assert.Equal(linked.Id, Assert.Single(export.MissingLinkedAuras).Id);
    }

    [Fact]
    public async Task TheExportScreenShowsTheLinkOnceShareHasRun()
    {
        using var container = Start("sharing");
        var export = container.Resolve<ExportMessageBoxViewModel>();
        export.Source = await container.Resolve<IEyeSharedServices>().CreateAura();
        using var services = new BlazorServiceProvider(BlazorServiceCollection.Instance, container);
        await using var renderer = new HtmlRenderer(services, NullLoggerFactory.Instance);
        var view = await renderer.Dispatcher.InvokeAsync(() => renderer.RenderComponentAsync<ExportMessageBox>(ParameterView.FromDictionary(new Dictionary<string, object> { { "DataContext", export } })));

        await export.ShareCommand.ExecuteAsync();

        Assert.Contains(export.PublicationUri, await renderer.Dispatcher.InvokeAsync(() => view.ToHtmlString()));
    }

    [Fact]
    public async Task TheImportScreenReportsAProblemThroughTheProblemReporter()
    {
        using var container = Start("receiving");
        var reporter = new ProblemReporterStandIn();
        container.RegisterInstance<IExceptionReportingService>(reporter);

        await container.Resolve<IImportMessageBoxViewModel>().ReportProblemCommand.ExecuteAsync();

        Assert.Equal(1, reporter.Reports);
    }

    private UnityContainer Start(string name)
    {
        var container = StartContainer.Create("--appDataDirectory", Path.Combine(root, name));
        container.Resolve<IConfigProvider<ShareProviderConfig>>().Save(new ShareProviderConfig { ShareServerUri = address });
        return container;
    }

    private static Task<string> Render(IUnityContainer container, object viewModel)
    {
        return BlazorScreen.RenderAsync<BlazorContentPresenter>(container, new Dictionary<string, object>
        {
            { nameof(BlazorContentPresenter.Content), viewModel }
        });
    }

    private sealed class SaveFileDialogStandIn : DisposableReactiveObject, IBlazorSaveFileDialog
    {
        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        public string InitialFileName { get; set; }

        public string Filter { get; set; }

        public FileInfo LastFile { get; init; }

        public Task<FileInfo> ShowDialog() => Task.FromResult(LastFile);
    }

    private sealed class ClipboardStandIn : IClipboardManager
    {
        private string text;

        public string GetText() => text;

        public void SetText(string value) => text = value;
    }

    private sealed class ProblemReporterStandIn : IExceptionReportingService
    {
        public int Reports { get; private set; }

        public void ReportProblem() => Reports++;

        public IDisposable AddExceptionReportItemProvider(IExceptionReportItemProvider provider) => throw new NotSupportedException();

        public void SetReportHandler(IExceptionReportHandler reportHandler) => throw new NotSupportedException();
    }
}
