/*
 * A sealed action node tagged "Execute Aura" that exposes a read-only aura-list evaluator.
 */
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Modularity;

namespace LorraLia.BehaviorTree.Nodes.Actions
{
    [AuraEntity(Name = "Execute Aura")]
    public sealed class ExecuteAuraNode : ActionNode<ExecuteAuraNodeProperties>
    {
        /// <summary>
        /// It has only a getter, so it can be assigned only during construction.
        /// </summary>
        public IAuraListStateEvaluator LinkedAuras { get; }
    }    
}
