/*
 * Mutes or unmutes a process's audio sessions on the default multimedia playback device through
 * NAudio's Core Audio wrappers. A call by name resolves every running process with that name and
 * sends each id down the same per-id path. That path enumerates the device's sessions and sets
 * SimpleAudioVolume.Mute on every session whose owner id matches.
 */
using PInvoke;
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetIsMuted(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // If no process has this name, the array is empty and nothing is changed.
        Process.GetProcessesByName(processName)
            .ForEach(process => this.SetIsMutedByProcessId(isMuted, process.Id));
    }

    private static void ForEachSessionOfProcess(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var sessionIdx = 0; sessionIdx < device.AudioSessionManager.Sessions.Count; sessionIdx++)
        {
            var session = device.AudioSessionManager.Sessions[sessionIdx];
            // A session whose process id throws on read keeps 0, so it can only match a processId
            // of 0.
            var sessionProcessId = 0u;
            try
            {
                sessionProcessId = session.GetProcessID;
            }
            catch (Exception)
            {
                // ignored
            }

            if (sessionProcessId == processId)
            {
                action(session, session.SimpleAudioVolume);
            }
        }
    }

    private void SetIsMuted(bool isMuted, int processId)
    {
        ForEachSessionOfProcess((session, simpleAudioVolume) =>
        {
            Log.Info($"Setting audio mute for process {session.GetProcessID}(current state: {StringResources.GetString(9483)}, expecting mute: {isMuted}, simpleAudioVolume: {simpleAudioVolume}");
            simpleAudioVolume.Mute = isMuted;
        }, processId);
    }
}
