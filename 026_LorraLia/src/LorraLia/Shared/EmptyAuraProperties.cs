/*
 * A properties record whose only member is a settable Version, which starts at zero.
 */
using LorraLia.Shared.Model;

namespace LorraLia.Shared;

public sealed record EmptyAuraProperties : AuraPropertiesBase
{
    private int version;

    public override int Version
    {
        get => version;
        set => version = value;
    }
}
