/*
 * Carries a condition node's settings: a version number and a boolean flag that stays false unless
 * set.
 */
using System;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using TordaLor;

namespace LorraLia.BehaviorTree.Nodes.Conditions
{
    public sealed record CheckIsActiveNodeProperties : BTConditionNodePropertiesBase
    {
        public sealed override int Version { get; set; }
        
        public bool IsInverted { get; set; }
    }
}
