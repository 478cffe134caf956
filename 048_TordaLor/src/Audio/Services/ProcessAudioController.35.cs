/*
 * Mutes or unmutes the audio sessions on the default multimedia playback device that belong to one
 * process id, or to every process with a given name. A name is resolved to ids, and each id scans
 * all sessions on that device. Each matching session is logged and then has its mute flag set. The
 * enumerator and device are created and disposed on every call, so nothing is kept between calls.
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
        EnsureSetMuteForProcessId(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // If no process has this name, the array is empty and nothing is muted.
        Process.GetProcessesByName(processName).ForEach(proc => SetIsMutedByProcessId(isMuted, proc.Id));
    }

    private static void OperationByProcessId(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];

            // A session whose process id can't be read keeps 0, so it matches only when processId
            // is 0.
            uint id = 0;
            try
            {
                id = session.GetProcessID;
            }
            catch (Exception)
            {
            }
                
            // Both sides widen to long, so a negative processId never matches an unsigned session
            // id.
            if ((long)id == processId)
            {
                action(session, session.SimpleAudioVolume);
            }
        }
    }

    private void EnsureSetMuteForProcessId(bool isMuted, int processId)
    {
        OperationByProcessId((audioSessionControl, volume) =>
        {
            Log.Info($"{FormatStrings.Get(22504)}{audioSessionControl.GetProcessID}{FormatStrings.Get(20603)}{FormatStrings.Get(20554)}{FormatStrings.Get(22986)}{isMuted}{FormatStrings.Get(22999)}{volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
