/*
 * Mutes or unmutes the audio sessions of a process on the default playback device. Muting by name
 * finds every running process with that name and mutes each one by ID. Muting by ID walks the
 * sessions of the default render endpoint for the multimedia role and sets the mute flag on each
 * session whose owning process ID matches.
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
        SetVolumeByProcessId(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // A name that matches no running process does nothing, and each of several matches is
        // handled in turn.
        foreach (var process in Process.GetProcessesByName(processName))
        {
            SetIsMutedByProcessId(isMuted, process.Id);
        }
    }

    private static void ForEachAudioSessionControl(Action<AudioSessionControl, SimpleAudioVolume> func, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            // If the process ID of a session cannot be read, it stays 0, so that session is
            // skipped for any nonzero process ID.
            uint currentProcessId = 0;
            try
            {
                currentProcessId = session.GetProcessID;
            }
            catch (Exception)
            {
                // ignored
            }

            if (currentProcessId != processId)
            {
                continue;
            }

            func(session, session.SimpleAudioVolume);
        }
    }

    private void SetVolumeByProcessId(bool isMuted, int processId)
    {
        ForEachAudioSessionControl((x, y) =>
        {
            Log.Info($"[Process Volume] Changing isMuted on ${x.GetProcessID} (process {x.DisplayName}) to {isMuted}, simpleAudioVolume: {y}");
            y.Mute = isMuted;
        }, processId);
    }
}
