namespace LorraLia.Shared;

/// <summary>
/// How a folder of the aura tree is edited; stored in AuraFolderProperties.
/// </summary>
public enum AuraEditMode
{
}
