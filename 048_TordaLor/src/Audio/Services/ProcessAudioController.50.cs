/*
 * Mutes or unmutes the audio sessions on the default multimedia playback device that belong to one
 * process id, or to every running process with a given name. The name lookup resolves to process
 * ids and hands each one to the id path. The id path enumerates the device's sessions afresh on
 * each call and runs a callback on each session whose owner matches.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetSessionMuted((s, x) =>
        {
            Log.Info($"Setting `{s.GetProcessID}` mute state to `{isMuted}`, current mute value: {x}");
            x.Mute = isMuted;
        }, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        foreach (var process in Process.GetProcessesByName(processName))
        {
            SetIsMutedByProcessId(isMuted, process.Id);
        }
    }

    private static void SetSessionMuted(Action<AudioSessionControl, SimpleAudioVolume> callback, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);

        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            var pid = 0u;
            // If the owning process id can't be read, pid stays 0, so such a session matches only
            // when processId is 0.
            try
            {
                pid = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (pid == processId)
            {
                callback(session, session.SimpleAudioVolume);
            }
        }
    }
}
