/*
 * Versioned config record holding extra command-line arguments alongside its Version number.
 */
namespace LorraLia.Shared.Sharing;

using TordaLor.Modularity;

[PoeConfigMetadata]
public sealed record PackStartupConfig : IPoeEyeConfigVersioned
{
    public string AdditionalCommandLineArguments { get; set; }

    public int Version { get; set; }
}
