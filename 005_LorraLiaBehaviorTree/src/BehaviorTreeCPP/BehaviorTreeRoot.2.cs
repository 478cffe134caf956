/*
 * Models the top element of a behavior tree XML document. XmlSerializer maps the format and
 * main-tree attributes and the TreeNodesModel child element, while the tree cache and the main
 * tree are excluded from both XML and JSON.
 */
using System.Xml.Serialization;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Editor;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Exceptions;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.ControlFlow;
using JetBrains.Annotations;
using Newtonsoft.Json;
using TordaLor.Exceptions;
using TordaLor.Scaffolding;
using DynamicData;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP
{
    [XmlRoot("root")]
    public sealed class BehaviorTreeRoot : NodeBase
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create the root.
        /// </summary>
        public BehaviorTreeRoot()
        {
        }

        /// <summary>
        /// Taken from the BTCPP_format attribute and kept as a raw string; no format value is
        /// checked here.
        /// </summary>
        [XmlAttribute("BTCPP_format")]
        public string TreeFormat { get; set; }

        /// <summary>
        /// Id of the tree to run first, read from main_tree_to_execute.
        /// </summary>
        [XmlAttribute("main_tree_to_execute")]
        public string MainTreeId { get; set; }

        /// <summary>
        /// Trees keyed by string. Both serializers skip this property, so it is not written to the
        /// document.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public IObservableCache<BehaviorTreeNode, string> BehaviorTrees { get; }

        [XmlElement("TreeNodesModel")]
        public BehaviorTreeModels TreeModels { get; set; }

        /// <summary>
        /// Get-only and excluded from serialization, so it is never read from the document.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public BehaviorTreeNode MainTree { get; }
    }
}
