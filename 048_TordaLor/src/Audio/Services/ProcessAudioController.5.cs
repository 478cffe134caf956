/*
 * Mutes or unmutes the audio sessions that belong to one process on the default multimedia
 * playback device, or does so for every running process with a given name. A name lookup resolves
 * to process ids. For each id, the code walks the device's current sessions and sets the mute flag
 * on the ones that match.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int id)
    {
        SetIsMutedInternal(isMuted, id);
    }

    public void SetIsMutedByProcessName(bool isMuted, string name)
    {
        // Each matching process is handled on its own, so a name with no running processes changes
        // nothing.
        Process.GetProcessesByName(name).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void TraverseSoundSessions(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            // If the process id cannot be read, it stays 0, so that session matches only a request
            // for process id 0.
            var id = 0u;
            try
            {
                id = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (id == processId)
            {
                action(session, session.SimpleAudioVolume);
            }
        }
    }

    private void SetIsMutedInternal(bool value, int processId)
    {
        TraverseSoundSessions((session, volume) =>
        {
            Log.Info($"Setting Mute On Session SessionID: {session.GetProcessID}, Process: {Process.GetProcessById((int)session.GetProcessID).ProcessName}, Mute: {value} {volume}");
            volume.Mute = value;
        }, processId);
    }
}
