using System.Collections.Generic;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Prism;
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
        using var container = CreateStartContainer();

        var node = container.Resolve<IAuraObjectFactory>().CreateModel<INode>(new CheckIsActiveNodeProperties { Id = "node-1", IsInverted = true });

        var checkNode = Assert.IsType<CheckIsActiveNode>(node);
        Assert.Equal("node-1", checkNode.Id);
        Assert.True(checkNode.IsInverted);
    }

    [Fact]
    public void NodeCreatedAtStartGetsChildThroughEntityFactory()
    {
        using var container = CreateStartContainer();
        var parent = container.Resolve<IEyeEntityFactory>().Create<INode>(new SelectorNodeProperties { Id = "parent" });

        var child = parent.AddChild<INode>(new CheckIsActiveNodeProperties { Id = "child", IsInverted = true });

        Assert.True(Assert.IsType<CheckIsActiveNode>(child).IsInverted);
        Assert.Same(parent, child.Parent);
        Assert.Same(child, Assert.Single(parent.ChildrenAsList.Items));
    }

    private static UnityContainer CreateStartContainer()
    {
        var container = new UnityContainer();
        container.AddExtension(new CommonRegistrations());
        // As App.RegisterParts registers them before the modules load.
        container.RegisterSingleton<AuraRegistrator>()
            .RegisterFactory<IAuraRegistrator>(x => x.Resolve<AuraRegistrator>())
            .RegisterFactory<IAuraObjectFactory>(x => x.Resolve<AuraRegistrator>())
            .RegisterSingleton<IEyeEntityFactory, EyeEntityFactory>()
            .RegisterSingleton<IAuraEventLoggingService, AuraEventLoggingService>();
        var modules = new PrismModulesConfig { Modules = new List<DiscoveredPrismModuleInfo> { PrismModuleLoader.Describe<BehaviorTreeRegistrations>() } };
        new PrismModuleLoader(new ModuleBlacklistManager(null)).LoadModules(container, modules);
        return container;
    }
}
