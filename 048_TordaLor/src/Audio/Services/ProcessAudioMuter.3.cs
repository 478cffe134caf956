/*
 * Mutes or unmutes the audio sessions of one process on the default multimedia playback device; a
 * lookup by name resolves every running process with that name and sends each id down the same
 * path. Each call opens a fresh enumerator and endpoint, scans all sessions, and passes the
 * matching ones to a callback that logs and sets Mute.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetIsMuted(isMuted, processId);
    }
    
    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // Each matching process is handled on its own, and a name with no running process changes
        // nothing.
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void SetProcessVolume(Action<AudioSessionControl, SimpleAudioVolume> volumeAction, int processId)
    {
        using var deviceEnumerator = new MMDeviceEnumerator();
        // Only sessions on the default render endpoint for the Multimedia role are scanned, so
        // sessions on other devices keep their state.
        using var device = deviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            // If the process id can't be read, this stays 0, so that session matches only a
            // processId of 0.
            uint sessionProcessId = 0;
            try
            {
                sessionProcessId = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (sessionProcessId == processId)
            {
                volumeAction(session, session.SimpleAudioVolume);
            }
        }
    }

    private void SetIsMuted(bool isMuted, int processId)
    {
        SetProcessVolume((volumeControl, volume) =>
        {
            Log.Info($"Found session with ProcessId {volumeControl.GetProcessID}, Mute: {isMuted}, Volume: {volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
