/*
 * Metadata replacement provider that contributes no replacements and yields an empty sequence each
 * time.
 */
using System.Collections.Generic;
using System.Linq;
using TordaLor.Modularity;

namespace LorraLia.Scripting.Prism
{
    public sealed class MetadataReplacements : IPoeConfigMetadataReplacementProvider
    {
        public IEnumerable<MetadataReplacement> Replacements => Enumerable.Empty<MetadataReplacement>();
    }
}
