using System.Collections.Generic;
using System.Linq;
using LorraLia.Loader.Shared.Prism;
using LorraLia.Loader.Shared.Security;
using LorraLia.UI.Prism.Modularity;
using LorraLia.Web.Repl.Prism;
using LorraLia.Web.Repl;
using TordaLor.Modularity;
using TordaLor.Prism;
using Unity;
using Xunit;

namespace LorraLia.Tests.UI;

public class PrismModuleLoaderTests
{
    [Fact]
    public void LoadsTheListedModulesAndLeavesOutABlacklistedOne()
    {
        using var container = new UnityContainer();
        var config = new PrismModulesConfig
        {
            Modules = new List<DiscoveredPrismModuleInfo>
            {
                PrismModuleLoader.Describe<CommonRegistrations>(),
                PrismModuleLoader.Describe<LoaderSharedModule>(),
                PrismModuleLoader.Describe<ReplExtensions>(),
            }
        };

        var loaded = new PrismModuleLoader(new ModuleBlacklistManager("OpenCvAurasModule, LoaderSharedModule")).LoadModules(container, config);

        Assert.Equal(new[] { nameof(CommonRegistrations), nameof(ReplExtensions) }, loaded.Select(x => x.Name));
        Assert.True(container.IsRegistered<IConfigSerializer>());
        Assert.True(container.IsRegistered<IReplProject>());
        Assert.False(container.IsRegistered<ILicenseKeyEncryption>());
    }

    [Theory]
    [InlineData(null, false, new[] { nameof(CommonRegistrations), nameof(LoaderSharedModule) })]
    [InlineData("commonregistrations", false, new string[0])]
    [InlineData("TordaLor", false, new string[0])]
    [InlineData(null, true, new string[0])]
    public void AModuleLoadsAfterItsDependencyAndStaysOutWithoutIt(string blacklist, bool ignoreDependency, string[] expected)
    {
        using var container = new UnityContainer();
        var config = new PrismModulesConfig
        {
            Modules = new List<DiscoveredPrismModuleInfo>
            {
                PrismModuleLoader.Describe<LoaderSharedModule>(nameof(CommonRegistrations)),
                PrismModuleLoader.Describe<CommonRegistrations>() with { IgnoreOnDiscovery = ignoreDependency },
            }
        };

        var loaded = new PrismModuleLoader(new ModuleBlacklistManager(blacklist)).LoadModules(container, config);

        Assert.Equal(expected, loaded.Select(x => x.Name));
        Assert.Equal(expected.Length == 2, container.IsRegistered<ILicenseKeyEncryption>());
    }
}
