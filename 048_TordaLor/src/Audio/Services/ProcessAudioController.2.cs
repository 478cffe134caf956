/*
 * Mutes or unmutes audio sessions on the default multimedia playback device by the process that
 * owns them. The by-name path finds every running process with that name and passes each ID to the
 * by-ID path. DoWithControl opens the device fresh on each call and runs the given callback on
 * each session whose process ID matches.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        DoWithControl((o,  v) =>
        {
            Log.Info($"Setting mute for process, {o.GetProcessID}, mute: {isMuted}, samples: {v}");
            v.Mute = isMuted;
        }, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        Process.GetProcessesByName(processName)
            .ForEach(proc => SetIsMutedByProcessId(isMuted, proc.Id));
    }

    private static void DoWithControl(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i ++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            // If reading the session's process ID throws, the value stays 0, so that session is
            // skipped unless the requested ID is 0.
            var sessionProcessId = 0U;
            try
            {
                sessionProcessId = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (sessionProcessId != processId) continue;
            
            action(session, session.SimpleAudioVolume);
        }
    }
}
