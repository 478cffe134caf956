/*
 * Mutes or unmutes audio on the default multimedia playback device, either by process id or for
 * every process with a given name. A name lookup resolves to ids, and each id runs the same scan
 * over the device's audio sessions. The scan sets Mute on each session whose process id matches.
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
        SetMuteForProcess(mute, processId);
    }

    public void SetIsMutedByProcessName(bool mute, string processName)
    {
        // Each process with that name is handled by a separate scan; if none match, nothing
        // changes.
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(mute, x.Id));
    }

    private static void SetMuteForProcessesByFunc(
        Action<AudioSessionControl, SimpleAudioVolume> onFind,
        int defaultValue)
    {
        using (var devices = new MMDeviceEnumerator())
        using (var device = devices.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia))
        {
            for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
            {
                var current = device.AudioSessionManager.Sessions[i];
                var currentPid = default(uint);
                try
                {
                    // If the id can't be read, the session keeps 0, so it matches only a request
                    // for id 0.
                    currentPid = current.GetProcessID;
                }
                catch (Exception)
                {
                }

                // The uint and int are compared as long, so a negative id never matches.
                if (currentPid == defaultValue)
                {
                    onFind(current, current.SimpleAudioVolume);
                }
            }
        }
    }

    private void SetMuteForProcess(bool mute, int processId)
    {
        SetMuteForProcessesByFunc(
            (v, volume) =>
            {
                Log.Info($"Found process for mute: {v.GetProcessID}, isMuted: {mute}, currentState: {volume}");
                volume.Mute = mute;
            },
            processId);
    }
}
