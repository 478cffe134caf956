/*
 * Versioned configuration record for tree view settings: an archive visibility flag, a text filter
 * with case-matching and regex switches, an ordered array of sort rules, and the config version.
 */
using LorraLia.UI.AuraTree.Services;
using TordaLor.Modularity;

namespace LorraLia.UI.Prism.Modularity;

public sealed record AuraTreeAdapterConfig : IPoeEyeConfigVersioned
{
    public bool ShowArchive { get; set; }
    
    public string TreeFilter { get; set; }
    
    public bool TreeFilterMatchCase { get; set; }
    
    public bool TreeFilterIsRegex { get; set; }
    
    public AuraSortType[] AuraSortRules { get; set; }
    
    public int Version { get; set; }
}
