/*
 * Maps the SetBlackboard XML element to an action node that holds an output key and a value
 * expression, both kept as attribute strings.
 */
using System;
using System.Xml.Serialization;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Attributes;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes;
using LorraLia.Scripting.Services;
using JetBrains.Annotations;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.Actions
{
    [XmlRoot("SetBlackboard")]
    public class SetBlackboardActionNode : ActionNode
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create the node.
        /// </summary>
        public SetBlackboardActionNode()
        {
        }

        /// <summary>
        /// Filled by the Unity container through the Dependency attribute. It is init-only, so it
        /// stays null unless it is set by injection or an object initializer.
        /// </summary>
        [Dependency]
        public IDefaultReferencesProvider DefaultReferencesProvider { get; init; }
        
        /// <summary>
        /// Blackboard key that the value targets, read from output_key.
        /// </summary>
        [XmlAttribute(AttributeName = "output_key")]
        public string VariableName { get; set; }
        
        [XmlAttribute(AttributeName = "value")]
        public string ExpressionText { get; set; }
        
        /// <summary>
        /// Not serialized and publicly settable, so it can only be assigned from code.
        /// </summary>
        [XmlIgnore]
        public Type DefaultVariableType { get; set; }
    }
}
