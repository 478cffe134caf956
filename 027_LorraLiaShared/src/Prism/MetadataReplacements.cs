/*
 * Supplies metadata replacements through a get-only Replacements sequence, implementing the
 * provider interface.
 */
using System.Collections.Generic;
using TordaLor.Modularity;

namespace LorraLia.Shared.Prism;

public sealed class MetadataReplacements : IPoeConfigMetadataReplacementProvider
{
    public IEnumerable<MetadataReplacement> Replacements { get; }
}
