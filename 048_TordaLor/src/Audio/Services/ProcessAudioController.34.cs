/*
 * Mutes or unmutes the audio sessions on the default multimedia playback device that belong to one
 * process id, or to every running process with a given name. A name is resolved to process ids,
 * and each id goes through SetIsMuted. SetIsMuted hands a muting action to SetAudioVolume, which
 * opens a new enumerator and device on each call and runs the action on every matching session.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool mute, int processId)
    {
        SetIsMuted(mute, processId);
    }

    public void SetIsMutedByProcessName(bool mute, string processName)
    {
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(mute, x.Id));
    }
    
    private static void SetAudioVolume(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (int i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            uint procId = 0;
            // If reading the session's process id throws, procId stays 0, so that session matches
            // only a request for process id 0.
            try
            {
                procId = session.GetProcessID;
            }
            catch (Exception)
            {
            }
            if (procId == processId)
            {
                action(session, session.SimpleAudioVolume);
            }
        }
    }
    
    private void SetIsMuted(bool mute, int processId)
    {
        SetAudioVolume((session, volume) =>
        {
            Log.Info($"Setting {session.GetProcessID} mute={mute}: {volume}");
            volume.Mute = mute;
        }, processId);
    }
}
