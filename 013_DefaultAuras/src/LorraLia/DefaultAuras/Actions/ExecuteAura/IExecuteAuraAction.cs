/*
 * Declares an aura action with a settable repeat count and strategy, plus a read-only evaluator
 * over its linked auras.
 */
using LorraLia.Shared.Actions;
using LorraLia.Shared.Services;

namespace LorraLia.DefaultAuras.Actions.ExecuteAura;

public interface IExecuteAuraAction : IAuraAction
{
    public int Times { get; set; }
    
    public IAuraListStateEvaluator LinkedAuras { get; }
    
    public ExecuteAuraStrategy Strategy { get; set; }
}
