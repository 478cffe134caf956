namespace LorraLia.Shared.Actions;

public sealed record EmptyAuraActionProperties : AuraActionPropertiesBase
{
    private int version = 1;

    public override int Version
    {
        get => version;
        set => version = value;
    }
}
