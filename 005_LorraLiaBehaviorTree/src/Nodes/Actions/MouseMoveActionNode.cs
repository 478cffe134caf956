/*
 * Maps the MouseMove XML element to an action node whose pos attribute is kept as an unparsed
 * string.
 */
using System.Xml.Serialization;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes;

namespace LorraLia.BehaviorTree.Nodes.Actions
{
    [XmlRoot("MouseMove")]
    public class MouseMoveActionNode : ActionNode
    {
        [XmlAttribute(AttributeName = "pos")]
        public string Location { get; set; }
    }
}
