/*
 * Trigger contract with a nullable boolean value that callers can both read and set.
 */
using LorraLia.Shared.Triggers;

namespace LorraLia.DefaultAuras.Triggers.Default;

public interface IDefaultTrigger : IAuraTrigger
{
    bool? TriggerValue { get; set; }
}
