/*
 * Versioned configuration record storing a list of saved aura property sets, each wrapped in
 * config metadata, plus its version number.
 */
using System.Collections.Generic;
using LorraLia.Shared;
using TordaLor.Modularity;

namespace LorraLia.UI.Prism.Modularity;

public sealed record DefaultPropertiesConfig : IPoeEyeConfigVersioned
{
    public IList<PoeConfigMetadata<IAuraProperties>> SavedProperties { get; set; }
    
    public int Version { get; set; }
}
