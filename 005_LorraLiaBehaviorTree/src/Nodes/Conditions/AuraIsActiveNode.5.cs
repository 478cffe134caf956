/*
 * A sealed condition node tagged "Aura Is Active" that exposes a read-only aura-list evaluator, in
 * the same shape as the Execute Aura action node.
 */
using DynamicData;
using DynamicData.Kernel;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Bindings;
using TordaLor.Modularity;

namespace LorraLia.BehaviorTree.Nodes.Conditions
{
    [AuraEntity(Name = "Aura Is Active")]
    public sealed class AuraIsActiveNode : ConditionNode<AuraIsActiveNodeProperties>
    {
        /// <summary>
        /// It has only a getter, so it is set only at construction.
        /// </summary>
        public IAuraListStateEvaluator LinkedAuras { get; }
    }    
}
