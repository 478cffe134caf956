/*
 * Provides a sequence of config metadata replacements through a read-only Replacements property.
 */
using System.Collections.Generic;
using TordaLor.Modularity;

namespace LorraLia.BehaviorTree.Prism;

public sealed class MetadataReplacements : IPoeConfigMetadataReplacementProvider
{
    public IEnumerable<MetadataReplacement> Replacements { get; }
}
