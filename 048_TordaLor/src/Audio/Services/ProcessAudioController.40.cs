/*
 * Mutes or unmutes a process's audio by finding its sessions on the default multimedia render
 * endpoint through NAudio's Core Audio API. The by-name path resolves every running process with
 * that name to its id and reuses the by-id path, which walks the sessions and mutes each one that
 * id owns. The enumerator and endpoint are created and disposed on every call, so no audio state
 * is kept between calls.
 */
using System;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool value, int processId)
    {
        SetIsMutedForProcess(value, processId);
    }

    public void SetIsMutedByProcessName(bool value, string processName)
    {
        System.Diagnostics.Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(value, x.Id));
    }

    private static void WithProcessAudioSessionControls(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var devEnum = new MMDeviceEnumerator();
        using var defaultDevice = devEnum.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < defaultDevice.AudioSessionManager.Sessions.Count; i++)
        {
            var session = defaultDevice.AudioSessionManager.Sessions[i];
            var pid = 0u;
            // A session whose id can't be read keeps 0 and is skipped unless id 0 was requested.
            try
            {
                pid = session.GetProcessID;
            }
            catch (Exception)
            {
                // pass
            }

            if (pid != processId)
            {
                continue;
            }
            
            // A process may own several sessions, and each match gets the action.
            action(session, session.SimpleAudioVolume);
        }
    }

    private void SetIsMutedForProcess(bool value, int processId)
    {
        WithProcessAudioSessionControls((control, session) =>
        {
            Log.Info($"Setting IsMuted={value}to process#{control.GetProcessID} [{control.IconPath}]: {session}");
            session.Mute = value;
        }, processId);
    }
}
