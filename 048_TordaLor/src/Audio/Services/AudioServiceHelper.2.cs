/*
 * Mutes or unmutes the audio sessions on the default multimedia render device that belong to a
 * given process. A request by process name is resolved to every running process with that name,
 * and each one goes through the id path. The id path passes a callback to a shared helper, which
 * walks the device's sessions and hands each matching session and its volume interface to that
 * callback. Each call opens and disposes its own device enumerator, so no state is kept between
 * calls.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Linq;
using DynamicData;
using NAudio.CoreAudioApi;
using TordaLor.Audio.Models;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.Services;
using ReactiveUI;

namespace TordaLor.Audio.Services;

internal sealed class AudioServiceHelper : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool value, int processId)
    {
        ExecuteOnAudioCoreApis(
            (control, volume) =>
            {
                Log.Info($"Setting 'Mute' status for session process {control.GetProcessID} (was requested: {value}) via simple audio volume interface {volume}");
                volume.Mute = value;
            },
            processId);
    }

    public void SetIsMutedByProcessName(bool value, string processName)
    {
        // Each process with this name is handled separately; if none is running, nothing is
        // changed.
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(value, x.Id));
    }

    private static void ExecuteOnAudioCoreApis(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var sessionManager = new MMDeviceEnumerator();
        using var defaultEndpoint = sessionManager.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < defaultEndpoint.AudioSessionManager.Sessions.Count; i++)
        {
            var audioSession = defaultEndpoint.AudioSessionManager.Sessions[i];
                
            // Reading the process id can throw for some sessions. Such a session keeps 0, so it
            // matches only when processId is 0.
            uint sessionProcessId = 0;
            try
            {
                sessionProcessId = audioSession.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (sessionProcessId == processId)
            {
                // This runs for every matching session, since one process can own several
                // sessions.
                action(audioSession, audioSession.SimpleAudioVolume);
            }
        }
    }
}
