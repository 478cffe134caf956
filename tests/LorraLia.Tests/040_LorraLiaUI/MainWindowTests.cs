using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LorraLia.DefaultAuras.Triggers.Default;
using LorraLia.Shared;
using LorraLia.Shared.Triggers;
using LorraLia.Shared.Services;
using LorraLia.UI.MainWindow;
using LorraLia.UI.MainWindow.ViewModels;
using LorraLia.UI.MainWindow.Views;
using LorraLia.UI.EventViewer;
using TordaLor.Blazor.Services;
using TordaLor.Logging;
using TordaLor.UI;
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
    public async Task AnAuraTurningActiveShowsInTheEventLogWithItsTime()
    {
        using var container = await StartWithFolderAndAura();
        var mainWindow = container.Resolve<MainWindowViewModel>();
        var eventLog = mainWindow.SecondaryPanel.Tabs.Select(x => x.Content).OfType<AuraEventLogViewerViewModel>().Single().EventLog;
        var aura = container.Resolve<IEyeSharedServices>().Auras.Items.Single();
        var before = DateTimeOffset.Now;

        aura.Model.Triggers.Add(container.Resolve<IAuraObjectFactory>().CreateModel<IAuraTrigger>(new DefaultTriggerProperties { TriggerValue = true }));
        container.Resolve<IAuraEventLoggingService>().LogMessage(new AuraEvent { Text = "note", SenderInfo = "Tester" });
        for (var i = 0; i < 100 && eventLog.Count < 2; i++)
        {
            await Task.Delay(100);
        }
        var html = await BlazorScreen.RenderAsync<MainWindowWebTabs>(container, new Dictionary<string, object>
        {
            { "DataContext", mainWindow.SecondaryPanel }
        });

        Assert.Contains("Aura New Aura is activated", html);
        Assert.Contains("<td>Tester</td><td>note</td>", html);
        Assert.Contains("Variables", html);
        Assert.InRange(eventLog.Single(x => x.Event.Text == "Aura New Aura is activated").Event.Timestamp, before, DateTimeOffset.Now);
    }

    [Fact]
    public async Task AnEmptyAuraNameIsReportedByTheErrorsTable()
    {
        using var container = await StartWithFolderAndAura();
        var mainWindow = container.Resolve<MainWindowViewModel>();
        var aura = container.Resolve<IEyeSharedServices>().Auras.Items.Single();
        mainWindow.AuraTree.SelectedItem = mainWindow.AuraTree.FindNode(aura);

        ((ICanSetName) aura).Name = string.Empty;
        var html = await BlazorScreen.RenderAsync<MainWindowItemEditor>(container, new Dictionary<string, object>
        {
            { "DataContext", mainWindow }
        });

        Assert.Contains("errors-table", html);
        Assert.Contains("Name must not be empty", html);
    }

    [Fact]
    public async Task TheTreeFilterKeepsTheItemsWhoseNameContainsTheText()
    {
        using var container = await StartWithFolderAndAura();
        var tree = container.Resolve<MainWindowViewModel>().AuraTree;

        tree.FilterText = "new aura";
        var filtered = tree.Items.Select(x => ((ITreeViewItemViewModelWithIcon) x.Content).DisplayName).ToArray();
        tree.FilterText = "no such item";

        Assert.Equal(new[] { "New Aura" }, filtered);
        Assert.Empty(tree.Items);
    }

    [Fact]
    public async Task TheTreeShowsTheNewTitleOfARenamedAura()
    {
        using var container = await StartWithFolderAndAura();
        var aura = container.Resolve<IEyeSharedServices>().Auras.Items.Single();

        var html = await BlazorScreen.RenderAfterChangeAsync<BlazorContentPresenter>(container, new Dictionary<string, object>
        {
            { nameof(BlazorContentPresenter.Content), container.Resolve<MainWindowViewModel>() }
        }, () => ((ICanSetName) aura).Name = "Renamed Aura");

        Assert.Contains("Renamed Aura", html);
        Assert.DoesNotContain("New Aura", html);
    }

    [Fact]
    public async Task TheEventLogHidesTheCategoriesAndLevelsTurnedOff()
    {
        using var container = await StartWithFolderAndAura();
        var eventLog = container.Resolve<MainWindowViewModel>().SecondaryPanel.Tabs.Select(x => x.Content).OfType<AuraEventLogViewerViewModel>().Single();
        var logging = container.Resolve<IAuraEventLoggingService>();
        logging.LogMessage(new AuraEvent { Text = "aura", Category = AuraEventCategory.Aura });
        logging.LogMessage(new AuraEvent { Text = "debug", Category = AuraEventCategory.System, Loglevel = FluentLogLevel.Debug });

        eventLog.ShowAuraMessages = false;
        eventLog.MinLogLevel = FluentLogLevel.Info;

        Assert.Equal(2, eventLog.EventLog.Count);
        Assert.DoesNotContain(eventLog.EventLog, x => eventLog.Filter(x));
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

    [Fact]
    public async Task AFolderPasswordSetInTheFolderEditorIsSavedAndAnEmptyOneRemovesIt()
    {
        foreach (var (password, shown) in new[] { ("secret", "No password"), (string.Empty, "Protected by a password") })
        {
            using var container = password == "secret" ? await StartWithFolderAndAura() : StartContainer.Create("--appDataDirectory", dataDirectory);
            var mainWindow = SelectFolder(container);
            var html = await BlazorScreen.RenderAsync<MainWindowItemEditor>(container, new Dictionary<string, object> { { "DataContext", mainWindow } });
            Assert.Contains(shown, html);

            mainWindow.FolderEditor.SetPassword(password);

            var saved = Path.Combine(dataDirectory, "Auras", FolderName, ".folder.json");
            for (var i = 0; i < 100 && File.ReadAllText(saved).Contains("\"AccessPasswordHash\": null") == (password == "secret"); i++)
            {
                await Task.Delay(100);
            }
            Assert.Equal(password == "secret", !File.ReadAllText(saved).Contains("\"AccessPasswordHash\": null"));
        }
    }

    [Fact]
    public async Task ABindingAddedInTheBindingsEditorIsSavedWithTheAuraAndFollowsItsSource()
    {
        using var container = await StartWithFolderAndAura();
        var mainWindow = container.Resolve<MainWindowViewModel>();
        var aura = container.Resolve<IEyeSharedServices>().Auras.Items.Single();
        mainWindow.AuraTree.SelectedItem = mainWindow.AuraTree.FindNode(aura);

        mainWindow.BindingsEditor.PropertyPath = nameof(IAura.IsArchived);
        mainWindow.BindingsEditor.AddBindingCommand.Execute(nameof(IAura.IsLoaded));

        var saved = Directory.GetFiles(Path.Combine(dataDirectory, "Auras"), aura.Id + ".json").Single();
        for (var i = 0; i < 100 && !File.ReadAllText(saved).Contains("\"TargetPropertyPath\": \"IsArchived\""); i++)
        {
            await Task.Delay(100);
        }
        Assert.Contains("\"SourcePropertyPath\": \"IsLoaded\"", File.ReadAllText(saved));
        Assert.Contains("IsArchived is bound", await BlazorScreen.RenderAsync<MainWindowItemEditor>(container, new Dictionary<string, object> { { "DataContext", mainWindow } }));
        Assert.True(aura.IsArchived);
        ((LorraLia.Shared.Items.EyeAura) aura).IsLoaded = false;
        Assert.False(aura.IsArchived);
    }

    [Fact]
    public async Task TheSettingsTabSavesTheWindowOptionsWhichReachTheWindowAndShowsTheDefaultAurasSettings()
    {
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        var mainWindow = container.Resolve<MainWindowViewModel>();
        var settings = mainWindow.SecondaryPanel.Tabs.Select(x => x.Content).OfType<MainWindowSettingsViewModel>().Single();

        settings.Topmost = true;
        settings.DefaultAuras.RegionSelectHotkey = "F5";
        var html = await BlazorScreen.RenderAsync<BlazorContentPresenter>(container, new Dictionary<string, object> { { nameof(BlazorContentPresenter.Content), settings } });

        Assert.Contains("value=\"F5\"", html);
        Assert.True(container.Resolve<global::TordaLor.Modularity.IConfigProvider<LorraLia.UI.Prism.Modularity.LorraLiaMainWindowConfig>>().ActualConfig.Topmost);
        Assert.True(mainWindow.Config.Topmost);
    }

    private static MainWindowViewModel SelectFolder(IUnityContainer container)
    {
        var mainWindow = container.Resolve<MainWindowViewModel>();
        mainWindow.AuraTree.SelectedItem = mainWindow.AuraTree.FindNode(container.Resolve<IEyeSharedServices>().Folders.Items.Single());
        return mainWindow;
    }
}
