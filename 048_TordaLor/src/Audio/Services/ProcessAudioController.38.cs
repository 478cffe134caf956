/*
 * Mutes or unmutes the audio sessions of one process, or of every process with a given name, on
 * the default multimedia playback device. A name is resolved to process ids, and each id runs its
 * own full scan of that device's sessions. Every session whose process id matches gets a callback
 * that logs and then sets its Mute flag.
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
        SetIsMutedByProcessIdInternal(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // Each matching process triggers a separate session scan; if no process has this name,
        // nothing changes.
        Process
            .GetProcessesByName(processName)
            .ForEach(x => this.SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void SetIsMutedInternal(Action<AudioSessionControl, SimpleAudioVolume> muteAction, int appPID)
    {
        using (var enumerator = new MMDeviceEnumerator())
        {
            // Only sessions on the default render endpoint for the multimedia role are visited, so
            // other output devices are left as they are.
            using (var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia))
            {
                for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
                {
                    var session = device.AudioSessionManager.Sessions[i];
                    
                    // If reading the process id throws, pid stays 0, so that session can only
                    // match when appPID is 0.
                    uint pid = 0;
                    try
                    {
                        pid = session.GetProcessID;
                    }
                    catch (Exception)
                    {
                       // ignore
                    }

                    // No loop exit follows a match, so every session of the process is changed.
                    if (pid == appPID)
                    {
                        muteAction(session, session.SimpleAudioVolume);
                    }
                }
            }
        }
        
    }

    private void SetIsMutedByProcessIdInternal(bool isMuted, int processId)
    {
        SetIsMutedInternal((session, vol) =>
        {
            Log.Info($"Changing mute status for [{session.GetProcessID}] {session.DisplayName} id: {processId}, mute: {isMuted}, vol: {vol}");
            vol.Mute = isMuted;
        }, processId);
    }
}
