using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LorraLia.DefaultAuras.Actions.ExecuteAura;
using LorraLia.DefaultAuras.Triggers.Default;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using LorraLia.UI.MainWindow.ViewModels;
using LorraLia.UI.Sharing.Services;
using LorraLia.UI.Sharing.ViewModels;
using ShareServer;
using TordaLor.Blazor.Services;
using TordaLor.Modularity;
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
}
