/*
 * Mutes or unmutes every audio session on the default console render device that belongs to a
 * given process id, or to each process with a given name. Each call to ForEachProcessSession opens
 * a fresh device enumerator and default endpoint and disposes them when it returns. SetIsMuted
 * supplies the action that logs and sets the mute flag on each matching session.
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
        SetIsMuted(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // The mute is applied to every process with this name, with one device pass per process.
        Process.GetProcessesByName(processName).ForEach(process => SetIsMutedByProcessId(isMuted, process.Id));
    }

    private static void ForEachProcessSession(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        // Sessions on other output devices or roles are never examined.
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Console);

        for (var sessionIdx = 0; sessionIdx < device.AudioSessionManager.Sessions.Count; sessionIdx++)
        {
            var session = device.AudioSessionManager.Sessions[sessionIdx];

            // A session whose process id cannot be read keeps 0, so it matches only when processId
            // is 0.
            var sessionProcessId = 0u;
            try
            {
                sessionProcessId = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (sessionProcessId == processId)
            {
                action(session, session.SimpleAudioVolume);
            }
        }
    }

    private void SetIsMuted(bool isMuted, int processId)
    {
        ForEachProcessSession((session, volume) =>
        {
            Log.Info($"[{session.GetProcessID}]: Mute = {isMuted}: {volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
