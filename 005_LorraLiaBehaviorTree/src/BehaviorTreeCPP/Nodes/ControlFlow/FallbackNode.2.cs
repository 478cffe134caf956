/*
 * Binds the Fallback XML element name to a sealed control node that has no members of its own.
 */
using System.Xml.Serialization;
using TordaLor;
using TordaLor.Exceptions;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.ControlFlow
{
    [XmlRoot("Fallback")]
    public sealed class FallbackNode : ControlNode
    {
    }
}
