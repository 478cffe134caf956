using LorraLia.UI.Core.Models;

namespace LorraLia.UI.AuraTree.ViewModels;

/// <summary>
/// Saved properties of a folder of the aura tree, in full or in slim (raw JSON) form.
/// </summary>
public interface IAuraFolderProperties : IEyeItemProperties
{
}
