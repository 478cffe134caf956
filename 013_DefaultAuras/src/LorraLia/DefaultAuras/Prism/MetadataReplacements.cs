namespace LorraLia.DefaultAuras.Prism;

/// <summary>
/// Supplies config metadata replacements as a read-only sequence.
/// </summary>
public sealed class MetadataReplacements : IPoeConfigMetadataReplacementProvider
{
    public IEnumerable<MetadataReplacement> Replacements { get; }
}
