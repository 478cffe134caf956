/*
 * A serializable, versioned record that holds the list of discovered modules together with a
 * signature and a version number.
 */
using System;
using System.Collections.Generic;
using TordaLor.Modularity;

namespace LorraLia.UI.Prism.Modularity;

[Serializable]
public sealed record PrismModulesConfig : IPoeEyeConfigVersioned
{
    public List<DiscoveredPrismModuleInfo> Modules { get; set; }
    public string Signature { get; set; }
    public int Version { get; set; }
}
