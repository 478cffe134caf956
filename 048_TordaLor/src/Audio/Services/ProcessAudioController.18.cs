/*
 * Mutes or unmutes the audio sessions a process owns on the default multimedia playback device. A
 * name is resolved to every running process with that name, and each one goes down the id path.
 * That path scans all sessions on the device and sets the mute on those whose process id matches.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using TordaLor.Prism;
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
        // If no process has that name, nothing changes.
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }
    
    private static void DoWithAudioSessionManager(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var sessionEnumerator = new MMDeviceEnumerator();
        using var device = sessionEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            uint pid = 0;
            try
            {
                // If reading the id throws, pid stays 0, so the session is skipped unless
                // processId is 0.
                pid = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (pid != processId)
            {
                continue;
            }

            action(session, session.SimpleAudioVolume);
        }
    }
    
    private void SetIsMuted(bool value, int processId)
    {
        DoWithAudioSessionManager((session, volume) =>
        {
            Log.Info($"Changing {session.GetProcessID} to muted: {value}, volume: {volume}");
            volume.Mute = value;
        }, processId);
    }
}
