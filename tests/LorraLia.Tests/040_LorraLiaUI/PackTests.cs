using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using LorraLia.Shared.Sharing;
using LorraLia.UI.MainWindow.ViewModels;
using LorraLia.UI.Prism.Modularity;
using LorraLia.UI.Sharing.ViewModels;
using TordaLor.Blazor.Services;
using TordaLor.IO;
using TordaLor.Modularity;
using Unity;
using Xunit;

namespace LorraLia.Tests.UI;

/// <summary>
/// The pack screen of the main window: a standalone copy of the program with the selected aura and the pack's settings.
/// </summary>
public sealed class PackTests : IDisposable
{
    private readonly string root = Path.Combine(Path.GetTempPath(), "LorraLiaTests", Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(root))
        {
            Directory.Delete(root, true);
        }
    }

    [Fact]
    public async Task AnAuraPackedFromTheMainWindowStartsAsTheTreeOfThePackWithItsOverrides()
    {
        string auraId;
        using (var container = StartContainer.Create("--appDataDirectory", Path.Combine(root, "data")))
        {
            var aura = await container.Resolve<IEyeSharedServices>().CreateAura();
            auraId = aura.Id;
            var mainWindow = container.Resolve<MainWindowViewModel>();
            mainWindow.AuraTree.SelectedItem = mainWindow.AuraTree.FindNode(aura);
            var pack = container.Resolve<PackMessageBoxViewModel>();
            pack.ProgramDirectory = Directory.CreateDirectory(Path.Combine(root, "program"));
            File.WriteAllText(Path.Combine(root, "program", "LorraLia.UI.App.dll"), "program");
            pack.EditorContext.TargetDirectory = new OSPath(Path.Combine(root, "pack"));
            pack.EditorContext.ApplicationName = "My Pack";
            pack.EditorContext.OverrideStartMinimized = true;

            await pack.PackCommand.ExecuteAsync();

            Assert.Null(pack.Error);
            Assert.Equal(Path.Combine(root, "pack", "My Pack.cmd"), pack.PackedExecutable.FullName);
            Assert.Contains("--appDataDirectory \"%~dp0Data\"", File.ReadAllText(pack.PackedExecutable.FullName));
            Assert.True(File.Exists(Path.Combine(root, "pack", "LorraLia.UI.App.dll")));
        }

        using (var packed = StartContainer.Create("--appDataDirectory", Path.Combine(root, "pack", "Data")))
        {
            Assert.Equal(auraId, Assert.Single(packed.Resolve<IEyeSharedServices>().Auras.Items).Id);
            Assert.True(packed.Resolve<IConfigProvider<LorraLiaMainWindowConfig>>().ActualConfig.StartMinimized);
            var overrides = packed.Resolve<IConfigProvider<PackClientConfigOverrides>>().ActualConfig;
            Assert.True(overrides.StartMinimized);
            Assert.Null(overrides.SafeMode);
        }
    }

    [Fact]
    public async Task WithoutATargetFolderThePackScreenReportsItAndPacksNothing()
    {
        using var container = StartContainer.Create("--appDataDirectory", Path.Combine(root, "data"));
        var pack = container.Resolve<PackMessageBoxViewModel>();
        pack.Source = await container.Resolve<IEyeSharedServices>().CreateAura();
        pack.EditorContext.ApplicationName = "My Pack";

        await pack.PackCommand.ExecuteAsync();

        Assert.Equal("Choose the folder to pack into", pack.Error);
        Assert.Null(pack.PackedExecutable);
        var html = await BlazorScreen.RenderAsync<BlazorContentPresenter>(container, new Dictionary<string, object>
        {
            { nameof(BlazorContentPresenter.Content), pack }
        });
        Assert.Contains("1 item(s) to pack", html);
        Assert.Contains("Choose the folder to pack into", html);
    }

    [Fact]
    public void APresetSavedAndLoadedKeepsTheSettingsAndOverrides()
    {
        using var container = StartContainer.Create("--appDataDirectory", Path.Combine(root, "data"));
        var serializer = container.Resolve<IConfigSerializer>();
        var saved = new PackConfigEditorContext
        {
            ApplicationName = "My Pack",
            TargetDirectory = new OSPath(Path.Combine(root, "pack")),
            OverrideSafeMode = false,
            EnableComputerVision = true,
            DistributionPolicy = PackDistributionPolicy.PackedOnly,
            AdditionalCommandLineArguments = "--debugMode"
        };
        var loaded = new PackConfigEditorContext { OverrideSafeMode = true };

        loaded.LoadPreset(serializer.Deserialize<PackAurasConfig>(serializer.Serialize(saved.SavePreset())));

        Assert.Equal("My Pack", loaded.ApplicationName);
        Assert.Equal(Path.Combine(root, "pack"), loaded.TargetDirectory.FullName);
        Assert.False(loaded.OverrideSafeMode);
        Assert.True(loaded.EnableComputerVision);
        Assert.Equal(PackDistributionPolicy.PackedOnly, loaded.DistributionPolicy);
        Assert.Equal("--debugMode", loaded.AdditionalCommandLineArguments);
    }
}
