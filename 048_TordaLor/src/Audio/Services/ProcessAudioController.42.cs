/*
 * Mutes or unmutes the audio sessions of a process on the default playback (render, multimedia)
 * device. A process can be given by id or by name; a name is first resolved to every running
 * process with that name, and each id then takes the same path. ChangeAudio walks all sessions and
 * hands each one whose process id matches to a callback, which logs the change and sets the mute
 * flag.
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
        ChangeAudioForProcess(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string name)
    {
        Process
            .GetProcessesByName(name)
            .ForEach(
                e =>
                {
                    SetIsMutedByProcessId(isMuted, e.Id);
                });
    }

    private static void ChangeAudio(Action<AudioSessionControl, SimpleAudioVolume> onSessionFound, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            // If reading a session's process id throws, the value stays 0, so that session matches
            // only a request for process id 0.
            var sessionPid = 0u;
            try
            {
                sessionPid = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (sessionPid == processId)
            {
                // Every matching session is passed on, so a process with several sessions has all
                // of them changed.
                onSessionFound(session, session.SimpleAudioVolume);
            }
        }
    }

    private void ChangeAudioForProcess(bool isMuted, int processId)
    {
        ChangeAudio((x, volume) => SetMute(x, volume, isMuted), processId);
    }

    private void SetMute(AudioSessionControl session, SimpleAudioVolume volume, bool isMuted)
    {
        // Logs the session's process id, the requested mute value and the volume object before the
        // change is applied.
        Log.Info($"{LocalizedStrings.GetString(24167)}{session.GetProcessID}{LocalizedStrings.GetString(24198)}{LocalizedStrings.GetString(24249)}{LocalizedStrings.GetString(16735)}{isMuted}{LocalizedStrings.GetString(16708)}{volume}");
        volume.Mute = isMuted;
    }
}
