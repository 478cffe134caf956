using System;
using System.IO;
using System.Threading.Tasks;
using LorraLia.Shared;
using LorraLia.UI.Prism.Modularity;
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
