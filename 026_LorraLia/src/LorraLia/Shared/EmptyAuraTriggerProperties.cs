/*
 * A trigger properties record whose only member is a settable Version, which starts at 1.
 */
using LorraLia.Shared.Triggers;

namespace LorraLia.Shared;

public sealed record EmptyAuraTriggerProperties : AuraTriggerPropertiesBase
{
    private int version = 1;

    public override int Version
    {
        get => version;
        set => version = value;
    }
}
