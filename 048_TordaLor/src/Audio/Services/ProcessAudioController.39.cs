/*
 * Mutes or unmutes a process's audio sessions on the default multimedia playback device. A process
 * name is resolved to the ids of its running processes, and each id takes the same path: every
 * session on that device is scanned, and the mute flag is set on those owned by the id.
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
        SetIsMutedByPid(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        Process.GetProcessesByName(processName)
            .ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void UseDefaultAudioSession(Action<AudioSessionControl, SimpleAudioVolume> action, int processPid)
    {
        // The enumerator and device are disposed when the call ends, so each request looks up the
        // default device again.
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var sessionIdx = 0; sessionIdx < device.AudioSessionManager.Sessions.Count; sessionIdx++)
        {
            var session = device.AudioSessionManager.Sessions[sessionIdx];
            // A session whose process id cannot be read keeps 0, so it matches only a request for
            // process id 0.
            var sessionPid = 0u;
            try
            {
                sessionPid = session.GetProcessID;
            }
            catch(Exception)
            {
            }
            if (sessionPid == processPid)
            {
                action(session, session.SimpleAudioVolume);
            }
        }
    }

    private void SetIsMutedByPid(bool isMuted, int processId)
    {
        UseDefaultAudioSession((session, volume) =>
        {
            Log.Info($"Setting process[{session.GetProcessID}] {nameof(isMuted)}={isMuted}. Volume = {volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
