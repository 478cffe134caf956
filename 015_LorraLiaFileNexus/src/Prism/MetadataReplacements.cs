/*
 * Registers a single config metadata replacement that maps the name "S3Storage", with key "*", to
 * the S3VaultConfig type.
 */
using System.Collections.Generic;
using LorraLia.Web.Modularity;
using TordaLor.Modularity;
using TordaLor.Prism;

namespace LorraLia.FileNexus.Prism;

public sealed class MetadataReplacements : IPoeConfigMetadataReplacementProvider
{
    public IEnumerable<MetadataReplacement> Replacements { get; } =
    [
        new MetadataReplacement("S3Storage", typeof(S3VaultConfig), key: "*"),
    ];
}
