/*
 * Mutes or unmutes the audio sessions of one process ID, or of every process with a given name, on
 * the default multimedia playback device. Name lookups resolve to IDs, and each ID runs its own
 * scan of that device's sessions, applying a mute lambda to each match.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessMuteController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetIsMuted(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // If no process has this name, the loop body never runs and nothing changes.
        foreach (var process in Process.GetProcessesByName(processName))
        {
            SetIsMutedByProcessId(isMuted, process.Id);
        }
    }

    private static void SessionMutator(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var deviceEnumerator = new MMDeviceEnumerator();

        // The enumerator and device are created per call and disposed when the method returns.
        using var device = deviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; ++i)
        {
            var ctrl = device.AudioSessionManager.Sessions[i];
            uint audioProcessId = 0;

            // If reading a session's process ID throws, it stays 0 and the session is treated as
            // belonging to process 0.
            try
            {
                audioProcessId = ctrl.GetProcessID;
            }
            catch (Exception)
            {
            }
            if (audioProcessId != processId) continue;
            action(ctrl, ctrl.SimpleAudioVolume);
        }
    }

    private void SetIsMuted(bool isMuted, int processId)
    {
        SessionMutator((session, volume) =>
        {
            // Logged before the change, so the entry is written even if setting Mute fails.
            Log.Info($"{TextDecoder.GetText(37062)}{session.GetProcessID}{TextDecoder.GetText(39315)}{TextDecoder.GetText(39896)}{TextDecoder.GetText(39785)}{isMuted}{TextDecoder.GetText(39788)}{volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
