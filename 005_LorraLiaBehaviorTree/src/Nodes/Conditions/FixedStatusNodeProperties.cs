/*
 * Keeps a condition node's settings: a version number and a NodeStatus value, left at the enum's
 * default unless assigned.
 */
using System;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using TordaLor;

namespace LorraLia.BehaviorTree.Nodes.Conditions
{
    public sealed record FixedStatusNodeProperties : BTConditionNodePropertiesBase
    {
        public sealed override int Version { get; set; }
        
        public NodeStatus Status { get; set; }
    }
}
