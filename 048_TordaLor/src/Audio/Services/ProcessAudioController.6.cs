/*
 * Mutes or unmutes the audio sessions that belong to a given process on the default multimedia
 * playback device. A request by name finds every running process with that name and passes each id
 * on to the request by id. The request by id walks all sessions on that device. It logs and sets
 * the mute flag on each session whose owning process id matches.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetIsMutedByProcessIdInternal(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void PerformForAllSessions(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        // The enumerator and device are disposed when this method returns, so the session objects
        // handed to the action are only used during this call.
        using var sessionsEnumerator = new MMDeviceEnumerator();
        using var defaultOutputDevice = sessionsEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        var audioSessionManager = defaultOutputDevice.AudioSessionManager;
        for (var i = 0; i < audioSessionManager.Sessions.Count; i++)
        {
            var session = audioSessionManager.Sessions[i];
            uint sessionProcessId = 0;
            // If reading a session's process id throws, it stays 0, so that session is skipped
            // unless the requested processId is itself 0.
            try
            {
                sessionProcessId = session.GetProcessID;
            }
            catch (Exception)
            {
                // ignored
            }

            if (sessionProcessId == processId)
            {
                action(session, session.SimpleAudioVolume);
            }
        }
    }

    private void SetIsMutedByProcessIdInternal(bool isMuted, int processId)
    {
        PerformForAllSessions((session, volume) =>
        {
            Log.Info($"Setting {session.GetProcessID} mute state to {isMuted}, volume: {volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
