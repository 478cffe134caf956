/*
 * Mutes or unmutes the audio sessions of a process on the default multimedia playback device. A
 * name is resolved to every running process with that name, and each ID goes through SetIsMuted.
 * ForEachProcessSession then passes each matching session and its volume control to a callback
 * that logs and sets the mute flag.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class AudioServiceHelper : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetIsMuted(isMuted, processId);
    }

    /// <summary>
    /// Each process with this name is handled separately by its ID; if none is running, nothing
    /// changes.
    /// </summary>
    public void SetIsMutedByProcessName(bool isMuted, string? processName)
    {
        Process
            .GetProcessesByName(processName)
            .ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void ForEachProcessSession(Action<AudioSessionControl, SimpleAudioVolume> sessionAction, int processIdToFind)
    {
        using var audioController = new MMDeviceEnumerator();
        using var device = audioController.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            // If reading the session's process ID throws, the value stays 0, so that session
            // matches only a requested ID of 0.
            var processId = 0u;
            try
            {
                processId = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (processId == processIdToFind)
            {
                sessionAction(session, session.SimpleAudioVolume);
            }
        }
    }

    private void SetIsMuted(bool isMuted, int processId)
    {
        ForEachProcessSession(
            (
                session,
                volume) =>
            {
                Log.Info($"found audio session with pid {session.GetProcessID}, trying to set mute state to {isMuted}. Volume: {volume}");
                volume.Mute = isMuted;
            },
            processId);
    }
}
