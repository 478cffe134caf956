using System.Threading.Tasks;
using LorraLia.Loader.Hub;
using LorraLia.Loader.Prism;
using LorraLia.Tests.UI;
using LorraLia.UI.AuraTree;
using TordaLor.Modularity;
using Unity;
using Xunit;

namespace LorraLia.Tests.Loader;

public class LoaderViewTests
{
    [Fact]
    public async Task TheAuraTreeOpensTheHubScreensWithTheSavedHub()
    {
        using var container = StartContainer.Create();
        container.Resolve<IConfigProvider<PlusLoaderConfig>>().Save(new PlusLoaderConfig
        {
            DataSource = PlusLoaderConfig.UatHub,
            Username = "user",
        });

        await container.Resolve<IEyeHubConnectionPopup>().OpenPopupCommand.ExecuteAsync();
        var html = await BlazorScreen.RenderAsync<AuraTreeComponent>(container);

        Assert.Contains($"<option value=\"{PlusLoaderConfig.UatHub.Uri}\" selected>", html);
        Assert.Contains("<input value=\"user\" />", html);
        Assert.Contains("<button>Log out</button>", html);
    }
}
