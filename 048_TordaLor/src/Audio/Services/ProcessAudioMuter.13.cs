/*
 * Mutes or unmutes a process's audio sessions on the default multimedia playback device. The
 * by-name path resolves running processes and forwards each id; Execute then walks the device's
 * sessions and applies the mute action only where the session's process id matches.
 */
#nullable enable
using NAudio.CoreAudioApi;
using TordaLor.Native;
using TordaLor.Scaffolding;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Unity;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        Execute(
            (session, volume) =>
            {
                Log.Info($"[WindowsAudioController] sessionPid={session.GetProcessID}, isMuted={isMuted} - setting volume {volume}");
                volume.Mute = isMuted;
            },
            processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }
    private static void Execute(Action<AudioSessionControl, SimpleAudioVolume> func, int processId)
    {
        // The enumerator and device are opened per call and disposed when Execute returns.
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            // A session whose process id cannot be read keeps 0 here, so it is skipped unless 0
            // was requested.
            var sessionProcessId = 0u;
            try
            {
                sessionProcessId = session.GetProcessID;
            }
            catch (Exception)
            {
            }
            if (sessionProcessId != processId)
            {
                continue;
            }
            func(session, session.SimpleAudioVolume);
        }

    }
}
