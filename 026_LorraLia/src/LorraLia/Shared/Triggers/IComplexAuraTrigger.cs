/*
 * A trigger that is also a list of child triggers, with a condition type and add and remove
 * methods.
 */
using LorraLia.Shared.Services;

namespace LorraLia.Shared.Triggers;

public interface IComplexAuraTrigger : IComplexAuraList<IAuraTrigger>, IAuraTrigger
{
    AuraEvaluatorConditionType ConditionType { get; set; }

    void Add(IAuraTrigger trigger);

    bool Remove(IAuraTrigger trigger);
}
