/*
 * Mutes or unmutes the audio sessions of one process, or of every process with a given name, on
 * the default multimedia playback device. Each call opens a new device enumerator and walks every
 * session on that device. It reads each session's owning process id and runs the mute action only
 * where that id matches.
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
        SetProcessMute(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // Each process returned for the name is handled by id in turn; if none is found, nothing
        // changes.
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void SetProcessAudioVolume(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);

        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var controller = device.AudioSessionManager.Sessions[i];
            // If the owner id can't be read, it stays 0, so that session is skipped unless the
            // caller asked for process id 0.
            uint currentProcessId = 0;
            try
            {
                currentProcessId = controller.GetProcessID;
            }
            catch (Exception)
            {
                // ignored
            }

            if (currentProcessId != processId)
            {
                continue;
            }

            action(controller, controller.SimpleAudioVolume);
        }
    }

    private void SetProcessMute(bool isMuted, int processId)
    {
        SetProcessAudioVolume((session, volume) =>
        {
            Log.Info($"State of session for process {session.GetProcessID}({session.DisplayName}) changed to IsMuted={isMuted}, current state: {volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
