/*
 * Mutes or unmutes a process's audio sessions on the default multimedia playback device. Lookup by
 * name resolves every running process with that name and applies the id path to each one. The id
 * path opens a fresh device enumerator per call and walks all sessions. Each session whose process
 * id matches goes to a callback that logs and sets the mute flag.
 */
using System;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using ReactiveUI;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive;
using NAudio.CoreAudioApi.Interfaces;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioSessionMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetIsMutedBy(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void SetIsMutedBy(Action<AudioSessionControl, SimpleAudioVolume> isMuted, int processId)
    {
        using (var enumerator = new MMDeviceEnumerator())
        using (var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, NAudio.CoreAudioApi.Role.Multimedia))
        {
            for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
            {
                var session = device.AudioSessionManager.Sessions[i];

                // If reading the session's process id throws, it stays 0, so that session matches
                // only a request for process id 0.
                var sessionProcessId = 0U;
                try
                {
                    sessionProcessId = session.GetProcessID;
                }
                catch (Exception)
                {
                }
                // Comparing uint with int widens both to long, so a negative processId matches no
                // session.
                if (sessionProcessId == processId)
                {
                    isMuted(session, session.SimpleAudioVolume);
                }
            }
        }
    }

    private void SetIsMutedBy(bool isMuted, int processId)
    {
        SetIsMutedBy((session, volume) =>
        {
            Log.Info($"Updating audio session, process id: {session.GetProcessID}, session vitrate: {session.IsSystemSoundsSession}, target is muted: {isMuted}, current session: {volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
