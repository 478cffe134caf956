/*
 * Mutes or unmutes the audio of a process, found either by id or by every running process with a
 * given name. Both paths end in UseAudioControl, which opens the default playback device and
 * applies a callback to each audio session owned by that process id. SetIsMuted logs each change
 * and then sets that session's mute flag.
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
        SetIsMuted(isMuted, processId);
    }
    
    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // If no process has this name, nothing is muted; each match is handled on its own.
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void UseAudioControl(Action<AudioSessionControl, SimpleAudioVolume> continuation, int processId)
    {
        using var deviceEnumerator = new MMDeviceEnumerator();
        // Only sessions on the default render endpoint for the multimedia role are searched.
        using var device = deviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        AudioSessionControl session;

        for (int i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            session = device.AudioSessionManager.Sessions[i];
            uint sessionProcessId = 0;
            try
            {
                // If reading the id fails, it stays 0, so that session is skipped unless processId
                // is 0.
                sessionProcessId = session.GetProcessID;
            }
            catch (Exception)
            { }

            if (sessionProcessId != processId)
                continue;

            // The loop does not stop after a match, because one process can own several sessions.
            continuation.Invoke(session, session.SimpleAudioVolume);
        }
    }

    private void SetIsMuted(bool isMuted, int processId)
    {
        UseAudioControl(
            (control, volume) =>
            {
                Log.Info($"CoreAudio process control - ProcessId: {control.GetProcessID}, mute target value: {isMuted}, endpoint: {volume}");
                volume.Mute = isMuted;
            }, processId);
    }
}
