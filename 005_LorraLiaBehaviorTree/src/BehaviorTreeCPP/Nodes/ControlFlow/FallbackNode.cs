/*
 * Declares the Fallback control node, serialized as the XML element Fallback.
 */
using System.Xml.Serialization;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.ControlFlow
{
    [XmlRoot("Fallback")]
    public sealed class FallbackNode : ControlNode<FallbackNodeProperties>
    {
        public override string XmlName => "Fallback";
    }
}
