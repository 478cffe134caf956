/*
 * Mutes or unmutes a process's audio by walking the audio sessions of the default multimedia
 * playback device and setting the mute flag on each session whose process id matches. Muting by
 * name resolves the name to process ids and then goes through the same path. Each call creates and
 * disposes its own device enumerator, so calls share no state.
 */
using System;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetIsMuted(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName) {
        // Every running process with this name gets the same mute value, and a name with no match
        // changes nothing.
        System.Diagnostics.Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void ForEachSessionOfProcess(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var sessionControl = device.AudioSessionManager.Sessions[i];
            // A session whose process id cannot be read keeps 0, so it matches only when processId
            // is 0.
            var pid = 0u;
            try
            {
                pid = sessionControl.GetProcessID;
            }
            catch 
            {
                        
            }

            // The uint and the int are compared as long values, so a negative processId never
            // matches any session.
            if (pid != processId)
            {
                continue;
            }

            action(sessionControl, sessionControl.SimpleAudioVolume);
        }
    }

    private void SetIsMuted(bool isMuted, int processId)
    {
        ForEachSessionOfProcess((sessionControl, volume) =>
        {
            Log.Info($"Setting {sessionControl.GetProcessID} ({sessionControl.DisplayName}) muted: {isMuted} (vol: {volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
