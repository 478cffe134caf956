/*
 * Mutes or unmutes every audio session that belongs to a given process on the default playback
 * device. A process name resolves to all running processes with that name, and each id goes
 * through QueryAudio. QueryAudio walks the device's sessions and passes each match and its volume
 * control to a callback that logs and sets Mute.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool mute, int processId)
    {
        InternalSetIsMutedByProcessId(mute, processId);
    }

    public void SetIsMutedByProcessName(bool mute, string processName)
    {
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(mute, x.Id));
    }

    private static void QueryAudio(Action<AudioSessionControl, SimpleAudioVolume> onAudioSession, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        // Only the default render endpoint for the multimedia role is searched, so sessions on
        // other output devices are left unchanged.
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            // A session whose process id can't be read keeps 0 and is skipped, unless processId is
            // 0.
            var pid = 0U;
            try
            {
                pid = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (pid != processId)
                continue;

            onAudioSession(session, session.SimpleAudioVolume);
        }
    }

    private void InternalSetIsMutedByProcessId(bool mute, int processId)
    {
        QueryAudio(
            (session, props) =>
            {
                Log.Info($@"Using Audio Session {session.GetProcessID} ({session.DisplayName}, muted: {mute}) {props}");
                props.Mute = mute;
            }, processId);
    }
}
