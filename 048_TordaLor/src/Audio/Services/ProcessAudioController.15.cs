/*
 * Mutes or unmutes the audio sessions of a given process on the default multimedia playback
 * device, either by process id or for every running process with a given name. The name path looks
 * up the matching processes and runs the id path once for each. The id path opens a new device
 * enumerator and endpoint on every call, walks all sessions on that endpoint, and runs a callback
 * on each session whose owning process id matches.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Audio.Models;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        ModifyProcessesAudioSessionsMute((processAudioSessionControl, processAudioSessionVolume) =>
        {
            Log.Info($"Found audio session by PROCESS_ID: {processAudioSessionControl.GetProcessID}, setting mute: {isMuted} for {processAudioSessionVolume}");
            processAudioSessionVolume.Mute = isMuted;
        }, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void ModifyProcessesAudioSessionsMute(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var deviceEnumerator = new MMDeviceEnumerator();
        using var defaultAudioEndpoint = deviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < defaultAudioEndpoint.AudioSessionManager.Sessions.Count; i++)
        {
            var session = defaultAudioEndpoint.AudioSessionManager.Sessions[i];
            // If reading the session's process id throws, the value stays 0, so that session
            // matches only when the caller asked for process id 0.
            var processIdFromAudioSession = 0u;
            try
            {
                processIdFromAudioSession = session.GetProcessID;
            }
            catch (Exception)
            {
                // no-op
            }

            if (processIdFromAudioSession != processId)
            {
                continue;
            }

            action(session, session.SimpleAudioVolume);
        }
    }
}
