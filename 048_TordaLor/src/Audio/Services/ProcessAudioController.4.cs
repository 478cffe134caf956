/*
 * Mutes or unmutes the audio sessions on the default multimedia playback device that belong to a
 * given process id, or to every process with a given name. A name lookup fans out into one
 * id-based call per matching process, and each call opens the device afresh and applies the mute
 * flag through a callback.
 */
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System;
using System.Diagnostics;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetIsMuted(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string name)
    {
        // If no running process has this name, nothing is changed.
        Process.GetProcessesByName(name).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void WalkProcessesByPid(Action<AudioSessionControl, SimpleAudioVolume> callback, int pid)
    {
        using var mmDeviceEnumerator = new MMDeviceEnumerator();
        using (var device = mmDeviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia))
        {
            for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
            {
                var session = device.AudioSessionManager.Sessions[i];
                // A session whose process id cannot be read keeps 0, so it is matched only when
                // the requested pid is 0.
                var curPid = 0u;
                try
                {
                    curPid = session.GetProcessID;
                }
                catch (Exception)
                {
                }
                if (curPid == pid)
                    callback(session, session.SimpleAudioVolume);
            }
        }
    }

    private void SetIsMuted(bool isMuted, int processId)
    {
        WalkProcessesByPid((x, y) =>
        {
            Log.Info($"Changing volume of process {x.GetProcessID} ({y}), muted: {isMuted}, volume: {y}");
            y.Mute = isMuted;
        }, processId);
    }
}
