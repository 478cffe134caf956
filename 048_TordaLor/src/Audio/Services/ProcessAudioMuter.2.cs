/*
 * Mutes or unmutes the audio sessions of processes on the default multimedia playback device.
 * Muting by name finds every running process with that name and mutes each by its id. Muting by id
 * scans every session on that device and applies the mute to each session whose process id
 * matches, so one process can affect several sessions.
 */
using System;
using TordaLor.Scaffolding;
using System.Diagnostics;
using DynamicData.Annotations;
using NAudio.CoreAudioApi;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int pid)
    {
        WorkWithAudioControlByPid((session, volume) =>
        {
            Log.Info($"Muting audio control, pid: {session.GetProcessID}, isMuted: {isMuted}, volume: {volume}");
            volume.Mute = isMuted;
        }, pid);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // If no running process has this name, nothing is muted.
        Process
            .GetProcessesByName(processName)
            .ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }
        
    private static void WorkWithAudioControlByPid([NotNull] Action<AudioSessionControl, SimpleAudioVolume> action, int pid)
    {
        // The enumerator and device are disposed once the scan ends, so the action should not keep
        // the session or volume objects.
        using (var enumerator = new MMDeviceEnumerator())
        using (var defaultDevice = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia))
        {
            for (var i = 0; i < defaultDevice.AudioSessionManager.Sessions.Count; i++)
            {
                var session = defaultDevice.AudioSessionManager.Sessions[i];
                // If reading the process id throws, the value stays 0, and the session is skipped
                // unless pid is 0.
                uint sessionPid = 0;
                try
                {
                    sessionPid = session.GetProcessID;
                }
                catch (Exception)
                {
                }

                // The uint and int are compared as long values, so a negative pid never matches.
                if (sessionPid != pid)
                {
                    continue;
                }
                    
                action(session, session.SimpleAudioVolume);
            }
        }
    }
}
