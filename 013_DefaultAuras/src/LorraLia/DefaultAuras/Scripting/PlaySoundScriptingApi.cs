using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.DefaultAuras.Actions.PlaySound;
using TordaLor.Audio.Services;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Scripting;

/// <summary>
/// Plays a notification of the notifications sound library the way the PlaySound action plays its sound.
/// </summary>
internal sealed class PlaySoundScriptingApi : DisposableReactiveObject, IPlaySoundScriptingApi
{
    private readonly IEmbeddedSoundLibrarySource soundLibrary;

    public PlaySoundScriptingApi(IEmbeddedSoundLibrarySource soundLibrary)
    {
        this.soundLibrary = soundLibrary;
    }

    public string Name => "PlaySound";

    public Task PlaySound(AudioNotificationType notification, bool playInBackground = true, float volume = 0.5f)
    {
        if (!soundLibrary.TryToLoadSourceByName(notification.Name, out var data))
        {
            throw new KeyNotFoundException($"Notification {notification.Name} is not found");
        }

        return PlaySoundActionViewModel.Play(data, volume, playInBackground, CancellationToken.None);
    }
}
