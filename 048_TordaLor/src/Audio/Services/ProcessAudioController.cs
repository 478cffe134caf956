/*
 * Mutes or unmutes the audio sessions that belong to given processes on the default multimedia
 * playback device. The by-name path resolves running processes and passes each id to the by-id
 * path, which scans the device's sessions, changes only those with that process id, and logs each
 * change. Each scan opens and disposes its own enumerator and device, so calls share no state.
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
        // An unknown name yields no processes, so nothing changes.
        foreach (var process in Process.GetProcessesByName(processName))
        {
            SetIsMutedByProcessId(isMuted, process.Id);
        }
    }
    private static void ForEachSessionOfProcess(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var deviceEnumerator = new MMDeviceEnumerator();
        using var device = deviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            // If reading the id throws, pid stays 0, so that session matches only a processId of
            // 0.
            uint pid = default(uint);
            try
            {
                pid = session.GetProcessID;
            }
            catch (Exception)
            {

            }
            
            // One process can own several sessions, so the loop continues and changes every match.
            if (pid != processId)
                continue;
            action(session, session.SimpleAudioVolume);
        }
    }
    private void SetIsMuted(bool isMuted, int processId)
    {
        ForEachSessionOfProcess((session, volume) =>
        {
            Log.Info($"{global::Messages.GetString(16847)}{session.GetProcessID}{global::Messages.GetString(16862)}{global::Messages.GetString(16811)}{global::Messages.GetString(16805)}{isMuted}{global::Messages.GetString(16796)}{volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
