namespace LorraLia.Shared.Services;

/// <summary>
/// An aura entity type known to the repository, as offered by entity list editors: its AuraEntity name and
/// category, the model type and the properties type a new entity of it is created from.
/// </summary>
public sealed record AuraEntityDescriptor
{
    public string Name { get; init; }

    public string Category { get; init; }

    public Type ModelType { get; init; }

    public Type PropertiesType { get; init; }
}
