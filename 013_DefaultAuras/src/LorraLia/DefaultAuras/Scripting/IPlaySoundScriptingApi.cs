/*
 * Scripting API with one asynchronous call to play an audio notification, by default in the
 * background at volume 0.5.
 */
using System.Threading.Tasks;
using LorraLia.Scripting.Api;
using TordaLor.Audio.Services;

namespace LorraLia.DefaultAuras.Scripting;

public interface IPlaySoundScriptingApi : IScriptingApi
{
    Task PlaySound(AudioNotificationType notification, bool playInBackground = true, float volume = 0.5f);
}
