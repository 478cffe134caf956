/*
 * Models the XML root of a BehaviorTree.CPP document: the format and main-tree attributes, the
 * node models element, and every behavior tree in a cache keyed by each tree's BehaviorID.
 * MainTree resolves MainTreeId against that cache. AddFrom and CopyFrom merge another root's trees
 * into this one by moving them, not by sharing them.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using DynamicData;
using DynamicData.Kernel;
using Newtonsoft.Json;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Editor;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes.ControlFlow;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP
{
    [XmlRoot("root")]
    public sealed class BehaviorTreeRoot : NodeBase<BehaviorTreeRootProperties>
    {
        /// <summary>
        /// Keyed by BehaviorID, so adding a tree whose id is already present replaces the old
        /// entry.
        /// </summary>
        private readonly SourceCache<BehaviorTreeNode, string> behaviorTrees = new SourceCache<BehaviorTreeNode, string>(x => x.BehaviorID);

        public override string XmlName => "root";

        [XmlAttribute("BTCPP_format")]
        public string TreeFormat { get; set; } = "4";

        [XmlAttribute("main_tree_to_execute")]
        public string MainTreeId { get; set; } = "BehaviorTree";
        
        [JsonIgnore]
        public IObservableCache<BehaviorTreeNode, string> BehaviorTrees => behaviorTrees;
        
        [XmlElement("TreeNodesModel")]
        public BehaviorTreeModels TreeModels { get; set; } = new BehaviorTreeModels();

        /// <summary>
        /// Gives the default value when no cached tree has MainTreeId as its id.
        /// </summary>
        [JsonIgnore]
        public BehaviorTreeNode MainTree => BehaviorTrees.Lookup(MainTreeId).ValueOrDefault();
        public void AddFrom(INodeBase other)
        {
            // A null argument also fails this type test and ends in the exception.
            if (!(other is BehaviorTreeRoot typedOther))
            {
                throw new ArgumentException($"Failed to cast other {other} to {nameof(BehaviorTreeRoot)}");
            }
            CopyFrom(typedOther);
        }

        public void CopyFrom(BehaviorTreeRoot other)
        {
            var trees = other.BehaviorTrees.Items.ToArray();
            foreach (var tree in trees)
            {
                // Each tree is detached from its old parent before insertion, and the source cache
                // is emptied afterwards, so every moved tree ends up held by this root alone.
                tree.Parent = null;
            }
            behaviorTrees.AddOrUpdate(trees);
            other.behaviorTrees.Clear();
            Attachments.CopyFrom(other.Attachments);
            MainTreeId = other.MainTreeId;
            IsEnabled = other.IsEnabled;
            TreeModels = other.TreeModels;
        }
    }
}
