/*
 * Mutes or unmutes the audio sessions of one process on the default multimedia playback device. A
 * process name is first turned into every running process of that name, and each is handled by its
 * id. SetVolume opens a fresh enumerator and device on each call, walks every session and runs the
 * given callback on each session whose process id matches.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessMuteController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int pId)
    {
        SetIsMuted(isMuted, pId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // If no process has this name, nothing happens.
        Process.GetProcessesByName(processName).ForEach(proc => SetIsMutedByProcessId(isMuted, proc.Id));
    }

    private void SetIsMuted(bool isMuted, int pId)
    {
        SetVolume((ctrl, volume) =>
        {
            Log.Info($"PID: {ctrl.GetProcessID}, name: {ctrl.DisplayName}, is muted: {isMuted} {volume}");
            volume.Mute = isMuted;
        }, pId);
    }

    private static void SetVolume(Action<AudioSessionControl, SimpleAudioVolume> action, int pid)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var ctrl = device.AudioSessionManager.Sessions[i];

            // A session whose process id can't be read keeps 0 here, so it can only match a
            // requested pid of 0.
            uint pId = 0;
            try
            {
                pId = ctrl.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (pId == pid)
            {
                action.Invoke(ctrl, ctrl.SimpleAudioVolume);
            }
        }
    }
}
