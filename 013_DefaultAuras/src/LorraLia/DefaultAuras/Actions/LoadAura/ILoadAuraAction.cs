/*
 * Declares an aura action with a read-only linked-aura evaluator and a settable load action type.
 */
using LorraLia.Shared.Actions;
using LorraLia.Shared.Services;

namespace LorraLia.DefaultAuras.Actions.LoadAura;

public interface ILoadAuraAction : IAuraAction
{
    public IAuraListStateEvaluator LinkedAuras { get; }
    
    public LoadAuraActionType ActionType { get; set; }
}
