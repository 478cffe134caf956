/*
 * Mutes or unmutes the audio sessions that belong to a process on the default multimedia render
 * device. A process name is resolved to ids through Process.GetProcessesByName, and each id goes
 * to SetIsMutedForSessions. That method passes a mute-setting handler to ExecutePerProcessId,
 * which opens its own enumerator and default endpoint on every call, walks all sessions and runs
 * the handler on each session whose process id matches.
 */
using System;
using ReactiveUI;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class DefaultDeviceProcessAudioController :
    DisposableReactiveObjectWithLogger,
    IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetIsMutedForSessions(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        var procArray = Process.GetProcessesByName(processName);
        // Each matching process runs its own full device and session scan. A name with no running
        // process changes nothing.
        procArray.ForEach(proc => SetIsMutedByProcessId(isMuted, proc.Id));
    }

    private static void ExecutePerProcessId([NotNull] Action<AudioSessionControl, SimpleAudioVolume> handler, int processId)
    {
        using var mMDeviceEnumerator = new MMDeviceEnumerator();
        using var mmDevice = mMDeviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        var count = 0;
        // The session count is read again on every pass rather than cached.
        while (count < mmDevice.AudioSessionManager.Sessions.Count)
        {
            var audioSessionControl = mmDevice.AudioSessionManager.Sessions[count];
            // If reading the process id throws, result stays 0. Such a session then matches only
            // when processId is 0.
            var result = 0u;
            try
            {
                result = audioSessionControl.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (result == processId)
            {
                handler(audioSessionControl, audioSessionControl.SimpleAudioVolume);
            }

            count++;
        }
    }

    private void SetIsMutedForSessions(bool isMuted, int processId)
    {
        ExecutePerProcessId(
            delegate(AudioSessionControl control, SimpleAudioVolume volume)
            {
                Log.Info($"Setting volume for process: {control.GetProcessID}, muted: {isMuted}, simpleVolume: {volume}");
                volume.Mute = isMuted;
            },
            processId);
    }
}
