using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared.Services;
using Unity;
using Xunit;

namespace LorraLia.Tests.UI;

public class AuraRegistratorTests
{
    [Fact]
    public void NodesRegisteredAtStartAreCreatedFromTheirStoredProperties()
    {
        using var container = StartContainer.Create();

        var node = container.Resolve<IAuraObjectFactory>().CreateModel<INode>(new CheckIsActiveNodeProperties { Id = "node-1", IsInverted = true });

        var checkNode = Assert.IsType<CheckIsActiveNode>(node);
        Assert.Equal("node-1", checkNode.Id);
        Assert.True(checkNode.IsInverted);
    }

    [Fact]
    public void NodeCreatedAtStartGetsChildThroughEntityFactory()
    {
        using var container = StartContainer.Create();
        var parent = container.Resolve<IEyeEntityFactory>().Create<INode>(new SelectorNodeProperties { Id = "parent" });

        var child = parent.AddChild<INode>(new CheckIsActiveNodeProperties { Id = "child", IsInverted = true });

        Assert.True(Assert.IsType<CheckIsActiveNode>(child).IsInverted);
        Assert.Same(parent, child.Parent);
        Assert.Same(child, Assert.Single(parent.ChildrenAsList.Items));
    }
}
