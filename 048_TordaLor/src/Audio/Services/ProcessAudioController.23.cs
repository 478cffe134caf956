/*
 * Mutes or unmutes the audio sessions of a process on the default multimedia playback device. The
 * by-name call finds every running process with that name and passes each id to the by-id call.
 * That call walks the device's sessions and sets the mute flag on each session whose owning
 * process id matches.
 */
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMute, int processId)
    {
        EnumerateSessions((session, volume) =>
        {
            Log.Info($"Found matching session, processId: {session.GetProcessID}, setting {nameof(volume.Mute)}: {isMute}, volume: {volume}");
            volume.Mute = isMute;
        }, processId);
    }

    public void SetIsMutedByProcessName(bool isMute, string processName)
    {
        Process.GetProcessesByName(processName)
            .ForEach(item =>
            {
                SetIsMutedByProcessId(isMute, item.Id);
            });
    }

    private static void EnumerateSessions(Action<AudioSessionControl, SimpleAudioVolume> sessionAction, int processId)
    {
        using (var enumerator = new MMDeviceEnumerator())
        using (var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia))
        {
            for (int i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
            {
                var session = device.AudioSessionManager.Sessions[i];

                // If the process id cannot be read, the session keeps 0, so it matches only a
                // request for id 0.
                var currentProcessId = 0u;

                try
                {
                    currentProcessId = session.GetProcessID;
                }
                catch (Exception)
                {
                }

                // The unsigned id is widened to long before comparing, so a negative processId
                // never matches.
                if ((long) currentProcessId == processId)
                {
                    sessionAction(session, session.SimpleAudioVolume);
                }
            }
        }
    }
}
