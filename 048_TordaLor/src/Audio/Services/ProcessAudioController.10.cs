/*
 * Mutes or unmutes audio sessions on the default multimedia playback device, either for one
 * process id or for every running process with a given name. The by-name path resolves each
 * matching process and reuses the by-id path. The by-id path wraps the mute flag in a logging
 * action. The static overload then walks the device's sessions and applies that action to each
 * session owned by the process.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool mute, int processId)
    {
        TryToMute(mute, processId);
    }

    public void SetIsMutedByProcessName(bool mute, string processName)
    {
        // If no running process has this name, nothing is muted and no error is raised.
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(mute, x.Id));
    }

    private static void TryToMute(Action<AudioSessionControl, SimpleAudioVolume> actionToApply, int processId)
    {
        // The enumerator and device are opened fresh on each call and disposed when it returns.
        using var deviceEnumerator = new MMDeviceEnumerator();
        using var device = deviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            // If reading the session's process id throws, the value stays 0. The session is then
            // skipped unless the requested id is 0.
            var sessionProcessId = 0u;

            try
            {
                sessionProcessId = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (sessionProcessId != processId)
            {
                continue;
            }

            // A process can own several sessions, so every matching session is changed, not just
            // the first.
            actionToApply(session, session.SimpleAudioVolume);
        }
    }

    private void TryToMute(bool mute, int processId)
    {
        TryToMute((session, audioStream) =>
        {
            Log.Info($"Session: {session.GetProcessID}, IsSystemSoundSession: {session.IsSystemSoundsSession}, Muted: {mute}, Audio stream: {audioStream}");
            audioStream.Mute = mute;
        }, processId);
    }
}
