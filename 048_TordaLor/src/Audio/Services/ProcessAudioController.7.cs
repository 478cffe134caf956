/*
 * Mutes or unmutes a process's audio sessions on the default multimedia playback device. By-name
 * calls resolve every running process with that name and send each id through SetIsMuted, which
 * hands a mute action to WithProcessAudioSession; that helper opens a fresh enumerator per call
 * and runs the action on every session whose owner id matches.
 */
using System;
using System.Diagnostics;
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
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void WithProcessAudioSession(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var mmDeviceEnumerator = new MMDeviceEnumerator();
        using var device = mmDeviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
            
        for (var index = 0; index < device.AudioSessionManager.Sessions.Count; index++)
        {
            var rawSession = device.AudioSessionManager.Sessions[index];
            uint rawProcessId = 0;
            // If reading the owner id throws, it stays 0, so that session only matches a request
            // for process id 0.
            try
            {
                rawProcessId = (uint)rawSession.GetProcessID;
            }

            catch (Exception)
            {
            }

            // The uint and int are compared as long, so a negative processId never matches; every
            // matching session of the process is acted on.
            if (rawProcessId != processId)
            {
                continue;
            }

            action(rawSession, rawSession.SimpleAudioVolume);
        }
    }

    private void SetIsMuted(bool isMuted, int processId)
    {
        WithProcessAudioSession((control, volume) =>
        {
            Log.Info($"Mutting " +
                     $"Process Id: {control.GetProcessID}, " +
                     $"Name: {control.DisplayName}, " +
                     $"Mute: {isMuted}, " +
                     $"volume: {volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
