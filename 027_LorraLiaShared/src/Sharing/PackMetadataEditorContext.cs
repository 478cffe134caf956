/*
 * Holds the share name and description being edited for a pack, as plain settable properties.
 */
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.Shared.Sharing;

public sealed class PackMetadataEditorContext : DisposableReactiveObject, IPackMetadataEditorContext
{
    public string ShareName { get; set; }
    
    public string Description { get; set; }
}
