/*
 * Mutes or unmutes a process's audio sessions on the default multimedia playback device. The
 * name-based call finds each running process with that name and passes its id to the id-based
 * call. That call scans every session on the device and sets the mute flag on each session whose
 * process id matches.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Unity;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool value, int processId)
    {
        WithProcessAudioSessionControl((s, v) =>
        {
            Log.Info($"Setting mute for {s.GetProcessID}({"session"}: {value}) to {v}");
            v.Mute = value;
        }, processId);
    }

    public void SetIsMutedByProcessName(bool value, string processName)
    {
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(value, x.Id));
    }

    private static void WithProcessAudioSessionControl(
        Action<AudioSessionControl, SimpleAudioVolume> action,
        int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var index = 0; index < device.AudioSessionManager.Sessions.Count; index++)
        {
            var process = device.AudioSessionManager.Sessions[index];
            var processIdResult = 0u;
            // If a session's process id can't be read, it stays 0, so that session matches only
            // when processId is 0.
            try
            {
                processIdResult = process.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (processIdResult == processId)
            {
                action(process, process.SimpleAudioVolume);
            }
        }
    }
}
