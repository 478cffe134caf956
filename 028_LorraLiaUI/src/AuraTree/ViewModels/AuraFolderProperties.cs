/*
 * Holds the saved state of a folder in the aura tree: whether it is expanded, its access
 * permissions and owner, an optional password hash and salt, and per-folder default properties.
 * IsValid is computed, always true, and excluded from JSON.
 */
using LorraLia.UI.Core.Models;
using Newtonsoft.Json;
using TordaLor.Modularity;

namespace LorraLia.UI.AuraTree.ViewModels;

public sealed record AuraFolderProperties : EyeItemProperties, IAuraFolderProperties
{
    public const string IdPrefix = "F";

    public bool IsExpanded { get; set; } = true;

    public AuraItemPermissions Permissions { get; set; } = AuraItemPermissions.Owner_FullAccess | AuraItemPermissions.Everyone_ViewOnly;

    public string OwnerUsername { get; set; }

    [JsonIgnore] public override bool IsValid => true;

    public string AccessPasswordHash { get; set; }

    public long AccessPasswordSalt { get; set; }

    public override int Version { get; set; } = 2;

    public LorraLia.UI.HierarchicalDefaultProperties.AuraFolderDefaultsProperties FolderDefaultsProperties { get; set; }
}
