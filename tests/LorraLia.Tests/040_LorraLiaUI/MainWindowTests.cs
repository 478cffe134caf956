using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using LorraLia.UI.MainWindow;
using LorraLia.UI.MainWindow.ViewModels;
using LorraLia.UI.MainWindow.Views;
using TordaLor.Blazor.Services;
using Unity;
using Xunit;

namespace LorraLia.Tests.UI;

/// <summary>
/// The main window as the start shows it (the main-window view model in BlazorContentControl, rendered through the
/// web-view stand-in), over a data folder holding a folder and an aura.
/// </summary>
public class MainWindowTests : IDisposable
{
    private const string FolderName = "Folder One";

    private readonly string dataDirectory = Path.Combine(Path.GetTempPath(), "LorraLiaTests", Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(dataDirectory))
        {
            Directory.Delete(dataDirectory, true);
        }
    }

    [Fact]
    public async Task MainWindowShowsTheTreeWithTheFolderAndTheAura()
    {
        using var container = await StartWithFolderAndAura();
        var mainWindow = container.Resolve<MainWindowViewModel>();

        var html = await BlazorScreen.RenderAsync<BlazorContentPresenter>(container, new Dictionary<string, object>
        {
            { nameof(BlazorContentPresenter.Content), mainWindow }
        });

        Assert.Contains(FolderName, html);
        Assert.Contains("New Aura", html);
        Assert.DoesNotContain("aura-editor", html);
    }

    [Fact]
    public async Task SelectingTheAuraShowsItsEditor()
    {
        using var container = await StartWithFolderAndAura();
        var mainWindow = container.Resolve<MainWindowViewModel>();
        var aura = container.Resolve<IEyeSharedServices>().Auras.Items.Single();

        mainWindow.AuraTree.SelectedItem = mainWindow.AuraTree.FindNode(aura);
        var html = await BlazorScreen.RenderAsync<MainWindowItemEditor>(container, new Dictionary<string, object>
        {
            { "DataContext", mainWindow }
        });

        Assert.Same(aura, mainWindow.SelectedItem);
        Assert.Contains("aura-editor", html);
        Assert.Contains("New Aura", html);
    }

    [Fact]
    public async Task AnEventLoggedByAnAuraShowsInTheEventLog()
    {
        using var container = await StartWithFolderAndAura();
        var mainWindow = container.Resolve<MainWindowViewModel>();
        var services = container.Resolve<IEyeSharedServices>();
        var aura = services.Auras.Items.Single();

        services.EventLoggingService.LogMessage(new AuraEvent { Text = "Trigger fired", Context = aura, Category = AuraEventCategory.Aura });
        var html = await BlazorScreen.RenderAsync<MainWindowWebTabs>(container, new Dictionary<string, object>
        {
            { "DataContext", mainWindow.SecondaryPanel }
        });

        Assert.Contains("Trigger fired", html);
        Assert.Contains("Variables", html);
    }

    private async Task<UnityContainer> StartWithFolderAndAura()
    {
        using (var first = StartContainer.Create("--appDataDirectory", dataDirectory))
        {
            await first.Resolve<IEyeSharedServices>().CreateAura();
        }

        Directory.CreateDirectory(Path.Combine(dataDirectory, "Auras", FolderName));
        return StartContainer.Create("--appDataDirectory", dataDirectory);
    }
}
