/*
 * Evaluator for one aura, with an actual and a settable expected nullable activity, plus
 * cyclic-reference details.
 */
namespace LorraLia.Shared.Services;

public interface IAuraEvaluator : IEyeItemEvaluator
{
    public string AuraId { get; }
    public IAura Aura { get; }
    public bool? IsActive { get; }
    public bool? ExpectedIsActive { get; set; }
    public bool? IsCyclicReference { get; }
    public IAura[] CyclicReferences { get; }
}
