/*
 * Mutes or unmutes the audio sessions that a process owns on the default playback device. A
 * process name is resolved to every running process with that name, each id is handled on its own,
 * and the session scan applies the mute through a callback to each matching session.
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
        SetAudioSessionState(isMuted, processId);
    }

    /// <summary>
    /// Opens a fresh device enumerator on each call and runs the action on every session whose
    /// process id equals targetId, so several sessions of one process are all changed.
    /// </summary>
    private static void SetAudioSession(Action<AudioSessionControl, SimpleAudioVolume> action, int targetId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(dataFlow: DataFlow.Render, role: Role.Multimedia);
        for (var index = 0; index < device.AudioSessionManager.Sessions.Count; index++)
        {
            var session = device.AudioSessionManager.Sessions[index];
            var sessionPid = 0u;
            try
            {
                // Reading the id can throw; the session then keeps 0 and matches only a target of
                // 0.
                sessionPid = session.GetProcessID;
            }
            catch (Exception)
            {
                //ignored
            }
            if ((long) sessionPid != targetId)
            {
                continue;
            }

            action(session, session.SimpleAudioVolume);
        }
    }

    private void SetAudioSessionState(bool isMuted, int targetId)
    {
        SetAudioSession((control, volume) =>
        {
            Log.Info($"Target PID: {control.GetProcessID}, Property: {nameof(SimpleAudioVolume.Mute)}, IsMuted: {isMuted}, Volume: {volume}");
            volume.Mute = isMuted;
        }, targetId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string name)
    {
        var process = Process.GetProcessesByName(name);
        process.ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }
}
