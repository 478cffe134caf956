/*
 * Trigger contract exposing a read-only evaluator over the states of linked auras.
 */
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;

namespace LorraLia.DefaultAuras.Triggers.AuraIsActive;

public interface IAuraIsActiveTrigger : IAuraTrigger
{
    IAuraListStateEvaluator LinkedAuras { get; }
}
