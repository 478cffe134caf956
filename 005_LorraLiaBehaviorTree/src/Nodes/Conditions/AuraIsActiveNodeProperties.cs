/*
 * Holds a condition node's settings: a version number, plus an evaluator property set that starts
 * as a new default instance rather than null.
 */
using System;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using TordaLor;

namespace LorraLia.BehaviorTree.Nodes.Conditions
{
    public sealed record AuraIsActiveNodeProperties : BTConditionNodePropertiesBase
    {
        public sealed override int Version { get; set; }
        
        public AuraEvaluatorProperties EvaluatorProperties { get; set; } = new();
    }
}
