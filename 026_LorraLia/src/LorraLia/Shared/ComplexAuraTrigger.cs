/*
 * Concrete complex trigger that uses the empty trigger property set unchanged.
 */
using LorraLia.Shared.Triggers;

namespace LorraLia.Shared;

public sealed class ComplexAuraTrigger : ComplexAuraTrigger<EmptyAuraTriggerProperties>
{
}
