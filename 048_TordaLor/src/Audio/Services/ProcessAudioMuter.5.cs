/*
 * Mutes or unmutes audio sessions on the default multimedia playback device by process. A name is
 * resolved to each running process with that name, and each id goes to the bool overload of
 * DoIfAudible, which wraps a logging mute action and passes it to the static overload that scans
 * the sessions.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int id)
    {
        DoIfAudible(isMuted, id);
    }

    public void SetIsMutedByProcessName(bool isMuted, string name)
    {
        Process.GetProcessesByName(name).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void DoIfAudible(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        // A new enumerator and device are opened on each call and disposed on return, so nothing
        // is cached between calls.
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            // A session whose process id can't be read keeps 0, so it matches only a request for
            // id 0.
            var pid = 0U;
            try
            {
                pid = session.GetProcessID;
            }
            catch (Exception)
            {
            }
            if (pid == processId)
            {
                action(session, session.SimpleAudioVolume);
            }
        }
    }

    private void DoIfAudible(bool isMuted, int processId)
    {
        DoIfAudible((a, b) =>
        {
            Log.Info($"[MUTE] Process audio: {a.GetProcessID}/{a.DisplayName}, is muted: {isMuted}/{b}");
            b.Mute = isMuted;
        }, processId);
    }
}
