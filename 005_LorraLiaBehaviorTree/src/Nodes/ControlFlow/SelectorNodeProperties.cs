/*
 * Settings record for a selector control-flow node; it holds only a version number, sealed against
 * further overrides.
 */
using System;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using TordaLor;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow
{
    public sealed record SelectorNodeProperties : BTControlFlowNodePropertiesBase
    {
        public sealed override int Version { get; set; }
    }
}
