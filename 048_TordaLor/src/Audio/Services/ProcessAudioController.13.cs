/*
 * Mutes or unmutes the audio sessions of a process on the default multimedia playback device,
 * matched by process id. A lookup by name applies the same change to every running process with
 * that name. Each call opens and disposes its own device enumerator and endpoint, so no audio
 * state is kept between calls.
 */
using System;
using System.Diagnostics;
using JetBrains.Annotations;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;
using Microsoft.Win32;
using NAudio.CoreAudioApi.Interfaces;
using NAudio.Utils;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool shouldMute, int processId) => SetIsMutedByProcessIdInternal(shouldMute, processId);

    public void SetIsMutedByProcessName(bool shouldMute, [NotNull] string processName)
    {
        // If no process has the name, nothing changes; each match is handled separately, and every
        // one of its sessions is set.
        Process
            .GetProcessesByName(processName)
            .ForEach(x => SetIsMutedByProcessId(shouldMute, x.Id));
    }

    private static void IterateAudioSessions(Action<AudioSessionControl, SimpleAudioVolume> action, int expectedProcessId)
    {
        using var deviceEnumerator = new MMDeviceEnumerator();
        using var speakers = deviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var index = 0; index < speakers.AudioSessionManager.Sessions.Count; index++)
        {
            var sessionControl = speakers.AudioSessionManager.Sessions[index];
            // A session whose owner id cannot be read keeps 0, so it only matches an expected id
            // of 0.
            uint processId = 0;
            try
            {
                processId = sessionControl.GetProcessID;
            }
            catch (Exception)
            {
            }

            // The uint-to-int comparison widens both sides to long, so a negative expected id
            // never matches.
            if (processId == expectedProcessId)
            {
                action(sessionControl, sessionControl.SimpleAudioVolume);
            }
        }
    }

    private void SetIsMutedByProcessIdInternal(bool shouldMute, int processId)
    {
        IterateAudioSessions((sessionControl, simpleVolume) =>
        {
            Log.Info($"Changing state of the process volume: {sessionControl.GetProcessID}, shouldMute: {shouldMute}, {simpleVolume}");
            simpleVolume.Mute = shouldMute;
        }, processId);
    }
}
