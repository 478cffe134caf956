/*
 * Mutes or unmutes the audio sessions of the default multimedia playback device that belong to one
 * process id, or to each running process with a given name. The name-based call resolves process
 * ids and hands each to the id-based call, which enumerates the device's sessions afresh on every
 * call and applies the change to each match.
 */
using System;
using System.Diagnostics;
using JetBrains.Annotations;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        ExecuteWithSimpleVolume((session, volume) =>
        {
            Log.Info($"[ProcessAudioController] Changing mute status of {session.GetProcessID}@{processId} to {isMuted}, volume: {volume}");
            volume.Mute = isMuted;
        }, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, [NotNull] string processName)
    {
        // If no process has this name, nothing changes.
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void ExecuteWithSimpleVolume(
        [NotNull] Action<AudioSessionControl, SimpleAudioVolume> action,
        int processId)
    {
        // Both the enumerator and the device are disposed when the method returns.
        using var devicesEnumerator = new MMDeviceEnumerator();
        using var device = devicesEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var index = 0; index < device.AudioSessionManager.Sessions.Count; index++)
        {
            var sessionControl = device.AudioSessionManager.Sessions[index];
            uint volumeId = 0;
            try
            {
                // When the process id cannot be read, volumeId stays 0, so that session matches
                // only a request for process 0.
                volumeId = sessionControl.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (volumeId == processId)
            {
                action(sessionControl, sessionControl.SimpleAudioVolume);
            }
        }
    }
}
