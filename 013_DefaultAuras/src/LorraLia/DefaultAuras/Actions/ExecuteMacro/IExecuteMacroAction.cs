/*
 * Declares an aura action whose only added member is a read-only linked-aura evaluator.
 */
using LorraLia.Shared.Actions;
using LorraLia.Shared.Services;
using TordaLor.UI;

namespace LorraLia.DefaultAuras.Actions.ExecuteMacro;

public interface IExecuteMacroAction : IAuraAction
{
    public IAuraListStateEvaluator LinkedAuras { get; }
}
