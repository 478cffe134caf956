/*
 * Maps the CheckBlackboard XML element to a condition node whose single expression attribute is
 * kept as text.
 */
using System;
using System.Xml.Serialization;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Attributes;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes;
using LorraLia.Scripting.Services;
using JetBrains.Annotations;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.Conditions
{
    [XmlRoot("CheckBlackboard")]
    public class CheckBlackboardConditionNode : ConditionNode
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create the node.
        /// </summary>
        public CheckBlackboardConditionNode()
        {
        }

        /// <summary>
        /// Injected by Unity through the Dependency attribute; it stays null on instances that were
        /// not built through injection or an initializer.
        /// </summary>
        [Dependency]
        public IDefaultReferencesProvider DefaultReferencesProvider { get; init; }

        [XmlAttribute(AttributeName = "expression")]
        public string ExpressionText { get; set; }

        /// <summary>
        /// Excluded from XML, so it can only be assigned from code.
        /// </summary>
        [XmlIgnore]
        public Type DefaultVariableType { get; set; }
    }
}
