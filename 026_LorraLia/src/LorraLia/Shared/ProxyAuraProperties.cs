/*
 * Properties record that reports its own Version, 1 by default, ahead of the base record's fields
 * in its text form.
 */
using TordaLor.Modularity;
using JetBrains.Annotations;
using TordaLor.Scaffolding;

namespace LorraLia.Shared;

[PublicAPI]
public sealed record ProxyAuraProperties : Model.AuraPropertiesBase
{
    public new PoeConfigMetadata<IAuraProperties> Metadata { get; }

    public new string ModuleName { get; }

    public override int Version { get; set; } = 1;

    public override string ToString()
    {
        // Version is added first, and FormatToString then appends the base record's fields after
        // it.
        var builder = new ToStringBuilder($"{nameof(ProxyAuraProperties)}")
        {
            {nameof(Version), Version},
        };
        FormatToString(builder);
        return builder.ToString();
    }
}
