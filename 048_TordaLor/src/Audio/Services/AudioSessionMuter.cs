/*
 * Mutes or unmutes the audio sessions of a process, found by id or by name, on the default
 * multimedia playback device. Each call opens a fresh device enumerator and endpoint, walks that
 * device's sessions, and applies the mute flag to every session whose owning process id matches,
 * disposing both objects before returning.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class AudioSessionMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetMuteForProcess(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // Each process with this name is handled by its own id pass, which reopens the device each
        // time; if no process matches, nothing changes.
        Process.GetProcessesByName(processName).ForEach(process => SetIsMutedByProcessId(isMuted, process.Id));
    }

    private static void ForEachSessionOfProcess(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using (var enumerator = new MMDeviceEnumerator())
        {
            // Only sessions on the default render endpoint for the multimedia role are visited, so
            // the same process playing on other devices is left alone.
            using (var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia))
        {
            for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
            {
                var session = device.AudioSessionManager.Sessions[i];
                // If reading the owner id throws, the id stays 0, so that session matches only
                // when the requested process id is 0.
                var sessionProcessId = 0U;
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
}
    }

    private void SetMuteForProcess(bool isMuted, int processId)
    {
        ForEachSessionOfProcess((session, volume) =>
        {
            Log.Info($"Setting mute for session {session.GetProcessID} '{nameof(session.GetSessionIdentifier)}' to {isMuted}, {volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
