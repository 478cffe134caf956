/*
 * Mutes or unmutes the audio sessions of a process on the default multimedia playback device.
 * Lookups by name resolve each running process with that name and go through the id path, which
 * walks the device's sessions and hands each one with a matching process id to a handler that sets
 * its mute flag.
 */
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class AudioSessionService : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        GetAllSpeakerSessions((speaker, volume) =>
        {
            Log.Info($"Found session, processId: {speaker.GetProcessID}, session: {nameof(AudioSessionControl)}, muteTarget: {isMuted}, volume: '{volume}'");
            volume.Mute = isMuted;
        }, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // A name with no running process does nothing, and several processes sharing the name are
        // each handled.
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void GetAllSpeakerSessions(Action<AudioSessionControl, SimpleAudioVolume> speakerHandler, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);

        for (var idx = 0; idx < device.AudioSessionManager.Sessions.Count; idx++)
        {
            var session = device.AudioSessionManager.Sessions[idx];
            // A session whose process id cannot be read stays at 0, so it is handled only when
            // processId is 0.
            var proceId = 0u;
            try
            {
                proceId = session.GetProcessID;
            }
            catch (Exception)
            {
            }
            if (proceId != processId)
            {
                continue;
            }
            speakerHandler(session, session.SimpleAudioVolume);
        }
    }
}
