/*
 * Mutes or unmutes a process's audio sessions on the default multimedia playback device. By name,
 * each matching process goes through the by-id path, which checks every session on the device and
 * runs the mute callback on those whose process id matches.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetVolumeForProcessId(
            (ctrl, volume) =>
            {
                Log.Info($"Audio session controlProcessId={ctrl.GetProcessID}, device={"DeviceFriendlyName"}, isMuted -> {isMuted} current isMuted={volume})");
                volume.Mute = isMuted;
            }, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        var process = Process.GetProcessesByName(processName);
        process.ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void SetVolumeForProcessId(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        // Both are disposed when the method ends, so each call looks up the current default
        // device.
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var sessionControl = device.AudioSessionManager.Sessions[i];
            uint pid = 0;
            // A session whose process id can't be read keeps pid 0 and is skipped unless processId
            // is 0.
            try { pid = sessionControl.GetProcessID; }
            catch (Exception) { }
            if (pid == processId)
            {
                action(sessionControl, sessionControl.SimpleAudioVolume);
            }
        }
    }
}
