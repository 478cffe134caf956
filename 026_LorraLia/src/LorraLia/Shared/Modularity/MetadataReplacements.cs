using System.Collections.Generic;
using TordaLor.Modularity;

namespace LorraLia.Shared.Modularity;

/// <inheritdoc />
public sealed class MetadataReplacements : IPoeConfigMetadataReplacementProvider
{
    /// <inheritdoc />
    public IEnumerable<MetadataReplacement> Replacements { get; }
}
