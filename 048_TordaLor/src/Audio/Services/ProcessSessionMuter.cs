/*
 * Mutes or unmutes the audio sessions of one process, or of every process with a given name, on
 * the default multimedia playback device. The name path finds each matching process and hands its
 * id to the id path. The id path opens a fresh enumerator and device per call, scans all sessions,
 * and changes the volume mute only where the owning process id matches.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessSessionMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        ForEachSessionByProcessId(
            (session, volume) =>
            {
                Log.Info($"[{session.GetProcessID}] {nameof(SetIsMutedByProcessId)}, changing IsMuted = {isMuted}: {volume}");
                volume.Mute = isMuted;
            }, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        foreach (var variable in Process.GetProcessesByName(processName))
        {
            SetIsMutedByProcessId(isMuted, variable.Id);
        }
    }

    private static void ForEachSessionByProcessId(
        Action<AudioSessionControl, SimpleAudioVolume> handler,
        int processId)
    {
        // Both the enumerator and the device are disposed when each call returns.
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var index = 0; index < device.AudioSessionManager.Sessions.Count; index++)
        {
            var session = device.AudioSessionManager.Sessions[index];
            // If reading the process id throws, activeProcessId stays 0, so that session is then
            // only handled when processId is 0.
            uint activeProcessId = default;
            try
            {
                activeProcessId = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (activeProcessId != processId)
            {
                continue;
            }

            handler(session, session.SimpleAudioVolume);
        }
    }
}
