/*
 * Mutes or unmutes the audio sessions of a process on the default multimedia playback device
 * through NAudio's Core Audio wrappers. A call by name looks up every running process with that
 * name and handles each one by id. For each id, a fresh default endpoint is opened and its
 * sessions are scanned, and each session whose process id matches gets its mute flag set and
 * logged.
 */
using System.Diagnostics;

using NAudio.CoreAudioApi;

using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetIsMuted(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // If no process has this name, the loop does nothing.
        foreach (var process in Process.GetProcessesByName(processName))
        {
            SetIsMutedByProcessId(isMuted, process.Id);
        }
    }

    private static void ForEachSessionOfProcess(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);

        for (var idx = 0; idx < device.AudioSessionManager.Sessions.Count; idx++)
        {
            var session = device.AudioSessionManager.Sessions[idx];
            // A session whose process id cannot be read keeps 0, so it can only match process id
            // 0.
            var sessionProcessId = 0u;

            try
            {
                sessionProcessId = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            // The uint and int are compared as long, so a negative processId never matches.
            if (sessionProcessId == processId)
            {
                action(session, session.SimpleAudioVolume);
            }
        }
    }

    private void SetIsMuted(bool isMuted, int processId)
    {
        ForEachSessionOfProcess((session, volume) =>
        {
            Log.Info($"Setting IsMuted for process {session.GetProcessID} ({session}) to {isMuted}. Current state: {volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
