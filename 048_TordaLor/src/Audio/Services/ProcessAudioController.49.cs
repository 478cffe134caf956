/*
 * Mutes or unmutes the audio of running processes on the default playback device. A process name
 * resolves to every process with that name. Each process id is then matched against that device's
 * audio sessions, and the change is applied to each session the process owns.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        GetAudioSessionForProcessId(
            (session, audio) =>
            {
                Log.Info(
                    $"Audio session [pid:{session.GetProcessID}, {nameof(audio.Mute)}], isMuted: {isMuted}, volume: {audio}");
                audio.Mute = isMuted;
            },
            processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        foreach (var process in Process.GetProcessesByName(processName))
        {
            SetIsMutedByProcessId(isMuted, process.Id);
        }
    }

    private static void GetAudioSessionForProcessId(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        AudioSessionControl sessionControl = null;
        using var en = new MMDeviceEnumerator();
        using var endpoint = en.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        // Every session is visited, not just the first match, so a process with several sessions
        // has all of them changed.
        for (var i = 0; i < endpoint.AudioSessionManager.Sessions.Count; i++)
        {
            sessionControl = endpoint.AudioSessionManager.Sessions[i];
            var pid = 0u;
            // If reading the process id throws, pid stays 0 and the session is skipped unless 0
            // was requested.
            try
            {
                pid = sessionControl.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (pid != processId)
            {
                continue;
            }

            action(sessionControl, sessionControl.SimpleAudioVolume);
        }
    }
}
