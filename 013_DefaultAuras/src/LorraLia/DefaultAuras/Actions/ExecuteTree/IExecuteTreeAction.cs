/*
 * Declares an aura action that adds only a read-only linked-aura evaluator.
 */
using LorraLia.Shared.Actions;
using LorraLia.Shared.Services;

namespace LorraLia.DefaultAuras.Actions.ExecuteTree;

public interface IExecuteTreeAction : IAuraAction
{
    public IAuraListStateEvaluator LinkedAuras { get; }
}
