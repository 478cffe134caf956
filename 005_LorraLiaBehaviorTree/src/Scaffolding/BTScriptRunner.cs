/*
 * Script runner specialized for the behavior tree expression sandbox, exposing a read-only
 * evaluator of linked auras.
 */
using System.Reactive.Disposables;
using LorraLia.Scripting;
using LorraLia.Scripting.Projects;
using LorraLia.Shared;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Scaffolding;

public sealed partial class BTScriptRunner : AuraScriptRunner<BTExpressionSandbox>, IHasLinkedAuras
{
    public IAuraListStateEvaluator LinkedAuras { get; }
}
