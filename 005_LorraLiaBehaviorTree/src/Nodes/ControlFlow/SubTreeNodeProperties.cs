/*
 * Settings for a node that points to another tree through a string id, which is null unless set,
 * with a version that starts at 9.
 */
using System;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using TordaLor;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow
{
    public sealed record SubTreeNodeProperties : BTNodePropertiesBase
    {
        public sealed override int Version { get; set; } = 9;
        
        public string SubTreeId { get; set; }
    }
}
