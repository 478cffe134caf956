using System;
using System.IO;
using System.Threading.Tasks;
using System.Diagnostics;
using LorraLia.CsScriptAuras.Actions.CsharpScript;
using LorraLia.DefaultAuras.Actions.WaitForAura;
using LorraLia.DefaultAuras.Triggers.Default;
using LorraLia.DefaultAuras.Triggers.Lifecycle;
using LorraLia.Scripting.Projects;
using LorraLia.Shared;
using LorraLia.Shared.Items;
using AuraFolderProperties = LorraLia.UI.AuraTree.ViewModels.AuraFolderProperties;
using LorraLia.UI.Core.Models;
using LorraLia.UI.Prism.Modularity;
using Newtonsoft.Json.Linq;
using TordaLor.Modularity;
using Unity;
using Xunit;

namespace LorraLia.Tests.UI;

/// <summary>
/// The aura tree that the start reads from the data folder (--appDataDirectory) and saves there.
/// </summary>
public class AuraTreeStartTests : IDisposable
{
    private readonly string dataDirectory = Path.Combine(Path.GetTempPath(), "LorraLiaTests", Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(dataDirectory))
        {
            Directory.Delete(dataDirectory, true);
        }
    }

    [Fact]
    public async Task AnAuraSavedInAFolderIsLoadedAtTheStartAndRunsItsActions()
    {
        var enterFile = Path.Combine(dataDirectory, "entered.txt");
        var exitFile = Path.Combine(dataDirectory, "exited.txt");
        Save(Path.Combine("Folder", ".folder.json"), new AuraFolderProperties { Id = "F1", Name = "Folder" });
        Save(Path.Combine("Folder", "A1.json"), new OverlayAuraProperties
        {
            Id = "A1",
            Name = "Aura",
            IsLoaded = true,
            TriggerProperties = new[] { Metadata(new DefaultTriggerProperties { Id = "T1", TriggerValue = true }) },
            OnEnterActionProperties = new[] { Metadata(WriteFile(enterFile)) },
            OnExitActionProperties = new[] { Metadata(WriteFile(exitFile)) },
        });

        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);

        var services = container.Resolve<IEyeSharedServices>();
        var aura = services.FindAuraByPath(string.Empty, "Folder/Aura");
        Assert.Equal("F1", aura.ParentFolder.Id);
        Assert.Same(aura.ParentFolder, services.FindFolderByPath(aura.Path, "../Folder"));
        await WaitFor(() => aura.IsActive == true && File.Exists(enterFile));
        Assert.False(File.Exists(exitFile));

        ((IDefaultTrigger) services.ModelsById.Lookup("T1").Value).TriggerValue = false;
        await WaitFor(() => aura.IsActive == false && File.Exists(exitFile));
    }

    [Fact]
    public async Task AnAuraWaitingForAppStartedIsActiveAfterTheStart()
    {
        Save("A1.json", new OverlayAuraProperties
        {
            Id = "A1",
            Name = "Aura",
            IsLoaded = true,
            TriggerProperties = new[] { Metadata(new LifecycleTriggerProperties { EventNames = new[] { "AppStarted" } }) },
            OnEnterActionProperties = new[] { Metadata(new WaitForAuraActionProperties()) },
        });

        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);

        var aura = Assert.Single(container.Resolve<IEyeSharedServices>().Auras.Items);
        await WaitFor(() => aura.IsActive == true);
    }

    [Fact]
    public async Task AnAuraCreatedAfterTheStartIsFoundAgainAfterTheNextStart()
    {
        string auraId;
        using (var container = StartContainer.Create("--appDataDirectory", dataDirectory))
        {
            var aura = await container.Resolve<IEyeSharedServices>().CreateAura();
            auraId = aura.Id;
        }

        using (var container = StartContainer.Create("--appDataDirectory", dataDirectory))
        {
            var services = container.Resolve<IEyeSharedServices>();
            var aura = Assert.Single(services.Auras.Items);
            Assert.Equal(auraId, aura.Id);
            Assert.True(aura.IsLoaded);
            Assert.Same(aura, services.FindAuraByPath(string.Empty, aura.Name));
        }
    }

    [Fact]
    public void SettingsSavedThroughTheConfigProviderAreReadAfterTheNextStart()
    {
        using (var container = StartContainer.Create("--appDataDirectory", dataDirectory))
        {
            var provider = container.Resolve<IConfigProvider<LorraLiaMainWindowConfig>>();
            provider.Save(provider.ActualConfig with { ListWidth = 123 });
        }

        using (var container = StartContainer.Create("--appDataDirectory", dataDirectory))
        {
            Assert.Equal(123, container.Resolve<IConfigProvider<LorraLiaMainWindowConfig>>().ActualConfig.ListWidth);
        }
    }

    [Fact]
    public async Task ARenamedAuraIsFoundByItsNewNameAfterTheNextStart()
    {
        var file = Save("A1.json", new OverlayAuraProperties { Id = "A1", Name = "Aura" });
        using (var container = StartContainer.Create("--appDataDirectory", dataDirectory))
        {
            var aura = container.Resolve<IEyeSharedServices>().FindAuraByPath(string.Empty, "Aura");
            ((ICanSetName) aura).Name = " ";
            ((ICanSetName) aura).Name = "Renamed";
            Assert.Empty(aura.ErrorProvider.Errors.Items);
            await WaitFor(() => File.ReadAllText(file).Contains("Renamed"));
        }

        using (var container = StartContainer.Create("--appDataDirectory", dataDirectory))
        {
            Assert.Equal("A1", container.Resolve<IEyeSharedServices>().FindAuraByPath(string.Empty, "Renamed")?.Id);
        }
    }

    [Fact]
    public async Task ARenamedFolderMovesItsDirectoryWithItsItems()
    {
        Save(Path.Combine("Folder", ".folder.json"), new AuraFolderProperties { Id = "F1", Name = "Folder" });
        Save(Path.Combine("Folder", "A1.json"), new OverlayAuraProperties { Id = "A1", Name = "Aura" });
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        var services = container.Resolve<IEyeSharedServices>();

        ((ICanSetName) services.FindFolderByPath(string.Empty, "Folder")).Name = "Renamed";

        var aurasFolder = Path.Combine(dataDirectory, EyeSharedServices.AurasFolderName);
        await WaitFor(() => File.Exists(Path.Combine(aurasFolder, "Renamed", ".folder.json")));
        Assert.Equal(new[] { "Renamed" }, Directory.GetDirectories(aurasFolder).Select(Path.GetFileName));
        Assert.True(File.Exists(Path.Combine(aurasFolder, "Renamed", "A1.json")));
        Assert.Equal("A1", services.FindAuraByPath(string.Empty, "Renamed/Aura")?.Id);
    }

    [Fact]
    public async Task ATriggerOfAKindNotLoadedIsKeptAndWrittenBackUnchanged()
    {
        var file = Save("A1.json", new OverlayAuraProperties
        {
            Id = "A1",
            Name = "Aura",
            TriggerProperties = new[] { Metadata(new DefaultTriggerProperties { Id = "T1" }), Metadata(new DefaultTriggerProperties { Id = "T2" }) },
        });
        var json = JObject.Parse(File.ReadAllText(file));
        var unknown = json["TriggerProperties"]![1]!;
        unknown["Value"]!["$type"] = "Missing.MissingTriggerProperties, Missing";
        File.WriteAllText(file, json.ToString());
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);

        var aura = container.Resolve<IEyeSharedServices>().FindAuraByPath(string.Empty, "Aura");
        Assert.Equal("T1", Assert.Single(aura.Model.Triggers.Items).Id);

        ((ICanSetName) aura).Name = "Renamed";
        await WaitFor(() => File.ReadAllText(file).Contains("Renamed"));
        Assert.True(JToken.DeepEquals(unknown, JObject.Parse(File.ReadAllText(file))["TriggerProperties"]![1]));
    }

    private string Save(string file, object properties)
    {
        var path = Path.Combine(dataDirectory, EyeSharedServices.AurasFolderName, file);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, new JsonConfigSerializer(null).Serialize(properties));
        return path;
    }

    private static PoeConfigMetadata<IAuraProperties> Metadata(IAuraProperties properties) => new(properties);

    private static CsharpScriptActionProperties WriteFile(string file) => new()
    {
        ProjectProperties = new EyeProjectProperties
        {
            Files = new[] { new EyeProjectFile { Name = "Script.csx", Path = "Script.csx", Content = $"System.IO.File.WriteAllText(@\"{file}\", \"ran\");" } }
        }
    };

    private static async Task WaitFor(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), "timed out");
            await Task.Delay(50);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AMissingOrEmptyDataFolderStartsWithAnEmptyTree(bool createFolder)
    {
        if (createFolder)
        {
            Directory.CreateDirectory(dataDirectory);
        }

        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);

        Assert.Empty(container.Resolve<IEyeSharedServices>().ItemsById.Items);
    }
}
