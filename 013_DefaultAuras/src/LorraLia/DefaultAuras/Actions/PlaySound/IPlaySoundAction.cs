/*
 * Holds sound playback settings: a resource reference, a background flag and a volume; unlike its
 * sibling action interfaces, it does not extend IAuraAction.
 */
using LorraLia.Shared.Actions;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Actions.PlaySound;

public interface IPlaySoundAction
{
    public BinaryResourceRef NotificationRef { get; set; }

    public bool PlayInBackground { get; set; }

    public float Volume { get; set; }
}
