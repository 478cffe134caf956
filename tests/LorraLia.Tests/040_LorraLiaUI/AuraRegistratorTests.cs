using System.Collections.Generic;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.BehaviorTree.Prism;
using LorraLia.BehaviorTree.Services;
using LorraLia.Shared.Services;
using LorraLia.UI.Prism.Modularity;
using TordaLor.Prism;
using Unity;
using Xunit;

namespace LorraLia.Tests.UI;

public class AuraRegistratorTests
{
    [Fact]
    public void NodesRegisteredAtStartAreCreatedFromTheirStoredProperties()
    {
        using var container = new UnityContainer();
        container.AddExtension(new CommonRegistrations());
        // As App.RegisterParts registers it before the modules load.
        container.RegisterSingleton<AuraRegistrator>()
            .RegisterFactory<IAuraRegistrator>(x => x.Resolve<AuraRegistrator>())
            .RegisterFactory<IAuraObjectFactory>(x => x.Resolve<AuraRegistrator>());
        // Services the nodes take by [Dependency] that this job does not use.
        container.RegisterFactory<IAuraEventLoggingService>(_ => null)
            .RegisterFactory<IBTNodeStorage>(_ => null)
            .RegisterFactory<IEyeEntityFactory>(_ => null);
        var modules = new PrismModulesConfig { Modules = new List<DiscoveredPrismModuleInfo> { PrismModuleLoader.Describe<BehaviorTreeRegistrations>() } };
        new PrismModuleLoader(new ModuleBlacklistManager(null)).LoadModules(container, modules);

        var node = container.Resolve<IAuraObjectFactory>().CreateModel<INode>(new CheckIsActiveNodeProperties { Id = "node-1", IsInverted = true });

        var checkNode = Assert.IsType<CheckIsActiveNode>(node);
        Assert.Equal("node-1", checkNode.Id);
        Assert.True(checkNode.IsInverted);
    }
}
