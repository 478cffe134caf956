/*
 * Mutes or unmutes the audio sessions of a process on the default multimedia playback device. The
 * process is chosen by id, or by name, in which case every running process with that name is
 * handled by id in turn. Each call opens a fresh device enumerator and endpoint, disposes them
 * afterwards, and applies the mute flag to every session whose owning process id matches.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int id)
    {
        SetMuteById(isMuted, id);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        Process
            .GetProcessesByName(processName)
            .ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void MuteProcess(Action<AudioSessionControl, SimpleAudioVolume> action, int id)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var defaultAudioEndpoint = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);

        for (var i = 0; i < defaultAudioEndpoint.AudioSessionManager.Sessions.Count; i++)
        {
            var session = defaultAudioEndpoint.AudioSessionManager.Sessions[i];
            // If reading the session's process id throws, targetPid stays 0, so that session
            // matches only when the requested id is 0.
            var targetPid = 0u;
            try
            {
                targetPid = session.GetProcessID;
            }
            catch (Exception)
            {
                // ignored
            }

            // The uint and int are compared after widening, so a negative id never matches any
            // session.
            if (targetPid != id)
            {
                continue;
            }

            action(session, session.SimpleAudioVolume);
        }
    }

    private void SetMuteById(bool isMuted, int id)
    {
        MuteProcess((_, audioParams) =>
        {
            Log.Info($"Muting Audio session (process PID: {_.GetProcessID}) of {nameof(_.GetType)}, mute flag: {isMuted}, volume: {audioParams}");
            audioParams.Mute = isMuted;
        }, id);
    }
}
