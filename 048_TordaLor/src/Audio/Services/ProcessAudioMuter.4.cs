/*
 * Mutes or unmutes the audio sessions of a process on the default multimedia render device. A
 * process name is resolved to every running process with that name, and each id goes through the
 * id path. That path opens a fresh device enumerator and endpoint per call, walks the endpoint's
 * sessions, and passes each session whose process id matches to SetIsMuted along with its volume
 * control.
 */
using System;
using System.Diagnostics;
using System.Reactive.Concurrency;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        ForeachProcessAudioSession((x,v) => SetIsMuted(x, v, isMuted), processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        EnumerableExtensions.ForEach(Process.GetProcessesByName(processName), process => SetIsMutedByProcessId(isMuted, process.Id));
    }

    private static void ForeachProcessAudioSession(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var mmDeviceEnumerator = new MMDeviceEnumerator();
        using var device = mmDeviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            // A session whose process id cannot be read keeps 0, so it is skipped unless the
            // requested id is 0.
            uint sessionPid = 0;
            try
            {
                sessionPid = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (sessionPid == processId)
            {
                action(session, session.SimpleAudioVolume);
            }
        }
    }

    private void SetIsMuted(AudioSessionControl session, SimpleAudioVolume control, bool isMuted)
    {
        Log.Info($"[NAudio] Setting Process ({session.GetProcessID})/'{nameof(session.DisplayName)}' mute status, targetIsMuted: {isMuted}, volume: {control}");
        
        control.Mute = isMuted;
    }
}
