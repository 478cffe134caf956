/*
 * Script sandbox that exposes a settable behavior tree blackboard to expressions.
 */
using LorraLia.Scripting.Api;

namespace LorraLia.BehaviorTree.Scaffolding;

public class BTExpressionSandbox : AuraScriptSandbox
{
    public IBehaviorTreeBlackboard Blackboard { get; set; }
}
