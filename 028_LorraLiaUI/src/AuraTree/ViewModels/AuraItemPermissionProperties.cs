/*
 * A versioned record that pairs an owner name with default item permissions, which start as owner
 * full access only.
 */
using TordaLor.Modularity;

namespace LorraLia.UI.AuraTree.ViewModels
{
    public sealed record AuraItemPermissionProperties : IPoeEyeConfigVersioned
    {
        public string OwnerUsername { get; set; }
    
        public AuraItemPermissions DefaultPermissions { get; set; } = AuraItemPermissions.Owner_FullAccess;

        public int Version { get; set; } = 1;
    }
}
