/*
 * Runs a nested behavior tree as one node inside its parent. It reuses the Sequence node type but
 * replaces its tick: the nested tree is refreshed and ticked, and its status is passed back
 * unchanged.
 */
namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.ControlFlow
{
    using TordaLor;
    using TordaLor.Scaffolding;
    using System.Threading;
    using System.Xml.Serialization;

    [XmlRoot("SubTree")]
    public class SubTreeNode : SequenceNode
    {
        public SubTreeNode()
        {
            // Gives the node its own Sequence properties as its effective properties from
            // construction.
            EffectiveProperties = new SequenceNodeProperties();
        }

        [XmlAttribute(AttributeName = "_autoremap")]
        public bool AutoRemap { get; set; }

        public BehaviorTreeNode SubTree { get; } = new();

        [XmlAttribute(AttributeName = "ID")]
        public string TreeId { get; set; }

        protected override NodeStatus TickInternal(CancellationToken cancellationToken)
        {
            // With no root node there is nothing to run, so the node reports Success rather than
            // failing.
            if (SubTree?.RootNode == null)
            {
                return NodeStatus.Success;
            }
            // Refresh comes before Tick on every tick of this node.
            SubTree.Refresh();
            var result = SubTree.Tick(cancellationToken);
            if (result == NodeStatus.Failure)
            {
                return NodeStatus.Failure;
            }
            else if (result == NodeStatus.Success)
            {
                return NodeStatus.Success;
            }
            // Any other result, such as Running, reaches the parent as it is.
            return result;
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            // The text form lists only order, status and the ID of the referenced tree.
            builder.AppendProperty(nameof(XmlOrder));
            builder.AppendProperty(nameof(Status));
            builder.AppendProperty(nameof(TreeId));
        }
    }
}
