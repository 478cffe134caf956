/*
 * Mutes or unmutes the audio sessions of one process id, or of every process with a given name, on
 * the default multimedia playback device. The name path looks up matching processes and sends each
 * id through the id path. The id path walks that device's sessions and passes each matching
 * session and its volume control to a callback. Each call opens and disposes its own enumerator
 * and device.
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
        SetVolumeByProcessId((session, volume) =>
        {
            Log.Info($"{StringLookup.GetString(20905)}{session.GetProcessID}{StringLookup.GetString(20991)}{StringLookup.GetString(20978)}{StringLookup.GetString(20975)}{isMuted}{StringLookup.GetString(18512)}{volume}");
            volume.Mute = isMuted;
        }, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // If no running process has this name, the loop does nothing.
        foreach (var process in Process.GetProcessesByName(processName))
        {
            SetIsMutedByProcessId(isMuted, process.Id);
        }
    }

    private static void SetVolumeByProcessId(Action<AudioSessionControl, SimpleAudioVolume> setVolumeAction, int targetProcessId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];

            // Stays 0 when reading the session's process id throws, so such sessions match only a
            // target id of 0.
            uint processId = 0;
            try
            {
                processId = session.GetProcessID;
            }
            catch
            {
                /*ignored*/
            }

            if (processId == targetProcessId)
            {
                setVolumeAction(session, session.SimpleAudioVolume);
            }
        }
    }
}
