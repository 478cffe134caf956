/*
 * Exposes an evaluator for the state of linked auras.
 */
using LorraLia.Shared.Services;

namespace LorraLia.Shared;

public interface IHasLinkedAuras
{
    IAuraListStateEvaluator LinkedAuras { get; }
}
