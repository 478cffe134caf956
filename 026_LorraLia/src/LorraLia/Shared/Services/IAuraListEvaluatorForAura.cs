/*
 * List evaluator for an aura, adding the aura's id and a settable expected activity.
 */
namespace LorraLia.Shared.Services;

public interface IAuraListEvaluatorForAura : IAuraListEvaluator
{
    public string AuraId { get; }
    public IAura Aura { get; }
    public bool? ExpectedIsActive { get; set; }
}
