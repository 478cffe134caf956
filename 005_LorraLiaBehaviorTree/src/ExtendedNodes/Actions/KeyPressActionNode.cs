/*
 * Maps the KeyPress XML element to an action node that keeps its key attribute as an unparsed
 * string.
 */
using System.Xml.Serialization;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes;

namespace LorraLia.BehaviorTree.ExtendedNodes.Actions
{
    [XmlRoot("KeyPress")]
    public class KeyPressActionNode : ActionNode
    {
        [XmlAttribute(AttributeName = "key")]
        public string Hotkey { get; set; }
    }
}
