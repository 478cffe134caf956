namespace LorraLia.Shared.Services;

/// <summary>
/// An aura entity type known to the repository, as offered by entity list editors.
/// </summary>
public sealed record AuraEntityDescriptor;
