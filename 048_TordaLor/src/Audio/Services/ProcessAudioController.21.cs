/*
 * Mutes or unmutes the audio sessions of one process, or of each process with a given name, on the
 * default multimedia playback device. The by-name path looks up the processes and calls the by-id
 * path for each one. The by-id path scans the device's sessions, picks those whose process id
 * matches, and sets their mute flag. The enumerator and device are created per call and disposed
 * at its end.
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
        ApplyMuteToSession(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // Each process matching the name is muted by its own id, so when no process matches,
        // nothing changes.
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void ExecuteOnSuitableSessions(Action<AudioSessionControl, SimpleAudioVolume> applyLambda, int processId)
    {
        using var devEnumerator = new MMDeviceEnumerator();
        using var device = devEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);

        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            if (device.AudioSessionManager.Sessions[i] is var session)
            {
                // If reading the id throws, the session keeps 0 and matches only when processId is
                // 0.
                uint sessionPid = 0;
                try
                {
                    // shit happens
                    sessionPid = session.GetProcessID;
                }
                catch (Exception)
                {
                }

                if (sessionPid == processId)
                {
                    applyLambda(session, session.SimpleAudioVolume);
                }
            }
        }
    }

    private void ApplyMuteToSession(bool isMuted, int processId)
    {
        ExecuteOnSuitableSessions((session, volume) =>
        {
            Log.Info($"Process {session.GetProcessID} which {nameof(processId)}, isMuted: {isMuted}, volume: {volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
