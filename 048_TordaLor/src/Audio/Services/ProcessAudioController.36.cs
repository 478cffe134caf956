/*
 * Mutes or unmutes the audio sessions of a process on the default multimedia playback device. The
 * name-based call finds every running process with that name and passes each id to the id-based
 * call. That call walks the device's sessions and hands each one owned by that id, with its simple
 * volume, to a callback that sets Mute.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using Unity;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetVolumeControl((_, volume) =>
            {
                Log.Info($"Setting IMMDevice(processId={_.GetProcessID}) IAudioEndpointVolume properties - {nameof(isMuted)}: {isMuted}, volume: {volume}");
                volume.Mute = isMuted;
            },
            processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void SetVolumeControl(Action<AudioSessionControl, SimpleAudioVolume> volumeConsumer, int processId)
    {
        // A new enumerator and device are opened on each call and disposed when it returns.
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);

        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var ctl = device.AudioSessionManager.Sessions[i];

            // A session whose process id cannot be read keeps 0, so it matches only when processId
            // is 0.
            var pid = 0u;
            try
            {
                pid = ctl.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (pid == processId)
            {
                volumeConsumer(ctl, ctl.SimpleAudioVolume);
            }
        }
    }
}
