/*
 * Control-flow node written to XML as SubTreePlus. It holds a tree identifier, an AutoRemap flag
 * and a read-only SubTree node, and it derives from NodeBase directly rather than from an action
 * or condition base.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using DynamicData;
using LorraLia.BehaviorTree.Annotations;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Utils;
using TordaLor;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

public sealed class SubTreeNode : NodeBase<SubTreeNodeProperties>
{
    public bool AutoRemap
    {
        get => Property<bool>();
        set => Property(value);
    }

    /// <summary>
    /// This has only a getter. TreeId, declared below, is the identifier that can be set.
    /// </summary>
    public IBehaviorTreeNode SubTree
    {
        get => Property<IBehaviorTreeNode>();
    }

    public string TreeId
    {
        get => Property<string>();
        set => Property(value);
    }

    /// <summary>
    /// The XML name, SubTreePlus, differs from the class name SubTreeNode.
    /// </summary>
    public override string XmlName => "SubTreePlus";
}
