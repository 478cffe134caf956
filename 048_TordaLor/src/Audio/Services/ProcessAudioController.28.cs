/*
 * Mutes or unmutes the audio sessions of one process on the default multimedia playback device. It
 * can also act on every running process with a given name, by resolving each to its id and taking
 * the per-id path. Each call opens a new device enumerator and scans all sessions of that device.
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
        SetSessionsMuted(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // A name matching no running process changes nothing.
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void SetIsMuted(Action<AudioSessionControl, SimpleAudioVolume> processor, int processId)
    {
        using var audioEnumerator = new MMDeviceEnumerator();
        using var defaultEndpoint = audioEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);

        for (int i = 0; i < defaultEndpoint.AudioSessionManager.Sessions.Count; ++i)
        {
            var audioSession = defaultEndpoint.AudioSessionManager.Sessions[i];

            // A session whose process id cannot be read keeps 0, so it is skipped unless the
            // requested id is 0.
            uint processIdValue = 0;
            try
            {
                processIdValue = audioSession.GetProcessID;
            }
            catch (Exception)
            {
                // ignored
            }
                
            if (processIdValue != processId)
            {
                continue;
            }
            // Every matching session is changed, not just the first.
            processor.Invoke(audioSession, audioSession.SimpleAudioVolume);
        }
    }

    private void SetSessionsMuted(bool isMuted, int processId)
    {
        SetIsMuted((x, e) =>
        {
            Log.Info($"[{x.GetProcessID}] Enabling audio mute for process, new mute state: {isMuted}, volume: {e}");
            e.Mute = isMuted;
        }, processId);
    }
}
