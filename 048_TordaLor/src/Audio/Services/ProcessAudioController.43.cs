/*
 * Mutes or unmutes the audio sessions of one process on the default multimedia playback device.
 * Calls by name look up every running process with that name and go through the id-based path.
 * That path walks every session on the device and applies the change only where the session's
 * process id matches.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        ChangeVolumeForActiveSessions((session, _) =>
        {
            Log.Info($"Set isMuted to {session.GetProcessID}(isMuted={isMuted}) - {session.SimpleAudioVolume}");
            session.SimpleAudioVolume.Mute = isMuted;
        }, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void ChangeVolumeForActiveSessions(Action<AudioSessionControl, SimpleAudioVolume> action, int onlyPID)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        AudioSessionControl session = default;
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            session = device.AudioSessionManager.Sessions[i];
            // pid stays 0 when reading the session's process id throws, so such a session is
            // skipped unless the requested id is 0.
            var pid = 0u;
            try
            {
                pid = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (pid != onlyPID) continue;
            action(session, session.SimpleAudioVolume);
        }
    }
}
