/*
 * Declares the if-then-else macro node. It has one output and cannot become a parent, and it finds
 * its condition, then and else blocks by kind among the MacroBlockNode instances that GetNodes
 * returns.
 */
using System.ComponentModel;
using System.Linq;
using LorraLia.BehaviorTree.Nodes.Decorators;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Macro
{
    [AuraEntity(Name = "IfThenElse", Category = "Macro")]
    public sealed partial class MacroIfThenElseNode : ActionNode<MacroIfThenElseNodeProperties>, IControlFlowNode
    {
        public override int MaxOutputs => 1;

        /// <summary>
        /// SingleOrDefault returns null when no block of that kind exists and throws if two or more
        /// do, so each kind must appear at most once.
        /// </summary>
        public MacroBlockNode ConditionNode => GetNodes<MacroBlockNode>().SingleOrDefault(x => x.Kind == MacroBlockKind.Condition);

        public MacroBlockNode ThenNode => GetNodes<MacroBlockNode>().SingleOrDefault(x => x.Kind == MacroBlockKind.Then);

        public MacroBlockNode ElseNode => GetNodes<MacroBlockNode>().SingleOrDefault(x => x.Kind == MacroBlockKind.Else);

        public override bool CanBecomeParent()
        {
            return false;
        }
    }
}
