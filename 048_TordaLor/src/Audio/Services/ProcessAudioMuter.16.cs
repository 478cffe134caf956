/*
 * Mutes or unmutes the audio sessions of a process on the default multimedia playback device. A
 * lookup by name finds every running process with that name and reuses the ID path. That path
 * walks all sessions and applies the change to each one whose process ID matches.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetIsMuted((session, volume) =>
        {
            Log.Info($"BEFORE: [{session.GetProcessID}] {nameof(volume.Mute)} = {isMuted}, {volume}");
            volume.Mute = isMuted;
        }, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        Process
            .GetProcessesByName(processName)
            .ForEach(process => SetIsMutedByProcessId(isMuted, process.Id));
    }

    private static void SetIsMuted(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        // Sessions on other output devices are left untouched.
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var sessionIdx = 0; sessionIdx < device.AudioSessionManager.Sessions.Count; sessionIdx++)
        {
            var session = device.AudioSessionManager.Sessions[sessionIdx];

            var processIdFromSession = 0U;
            // If a session's process ID cannot be read, the value stays 0, so that session is
            // changed only when the requested process ID is 0.
            try
            {
                processIdFromSession = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (processIdFromSession != processId)
            {
                continue;
            }

            action(session, session.SimpleAudioVolume);
        }
    }
}
