/*
 * Mutes or unmutes the audio sessions of one process, or of every process with a given name, on
 * the default multimedia render device. The name path looks up each matching process and passes
 * its id to the id path. The id path walks each session of the endpoint, compares its process id,
 * and hands matches to a callback that logs and then sets the mute flag.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;
using Process = System.Diagnostics.Process;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        UpdateIsMuted(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        Process.GetProcessesByName(processName)
            .ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void UpdateAudioSessionEntries(Action<AudioSessionControl, SimpleAudioVolume> updateVolume, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);

        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var sessionControl = device.AudioSessionManager.Sessions[i];
            // A session whose process id cannot be read keeps 0 here, so it matches only when
            // processId is 0.
            var currentProcessId = 0U;
                
            try
            {
                currentProcessId = sessionControl.GetProcessID;
            }
            catch (Exception)
            {
                // ignored
            }
            
            // The uint and int compare as long, so a negative processId matches no session.
            if (currentProcessId == processId)
            {
                updateVolume(sessionControl, sessionControl.SimpleAudioVolume);
            }
        }
    }

    private void UpdateIsMuted(bool isMuted, int processId)
    {
        UpdateAudioSessionEntries((session, volume) =>
        {
            Log.Info($"Updating audio session of process {session.GetProcessID}, isMuted: {isMuted}. Audio status: {volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
