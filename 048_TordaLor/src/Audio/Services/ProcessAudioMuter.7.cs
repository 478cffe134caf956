/*
 * Mutes or unmutes the audio sessions of one process, or of every process with a given name, on
 * the default multimedia playback device. The by-name path looks up the matching processes and
 * runs the by-id path for each of them. The by-id path enumerates the device's sessions and sets
 * the mute flag on those whose owning process id matches.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetIsMutedForAudioSessions(isMuted, processId);
    }
    
    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        Process.GetProcessesByName(processName).ForEach(process => SetIsMutedByProcessId(isMuted, process.Id));
    }

    private static void SetIsMutedForAudioSessions(Action<AudioSessionControl, SimpleAudioVolume> action, int pid)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
            
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            // A session whose process id cannot be read keeps 0, so it matches only when pid is 0.
            uint processId = default;
            try
            {
                processId = session.GetProcessID;
            }
            catch (Exception e)
            {
            }

            if (processId != pid)
            {
                continue;
            }

            action(session, session.SimpleAudioVolume);
        }
    }

    private void SetIsMutedForAudioSessions(bool isMuted, int pid)
    {
        SetIsMutedForAudioSessions((session, volume) =>
        {
            Log.Info($"Setting mute to process {session.GetProcessID} volume is {volume}, muting: {isMuted}");
            volume.Mute = isMuted;
        }, pid);
    }
}
