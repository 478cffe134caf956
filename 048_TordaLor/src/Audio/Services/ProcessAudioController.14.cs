/*
 * Mutes or unmutes the audio sessions of one process, or of every running process with a given
 * name, on the default multimedia playback device. A name is first turned into process ids. Each
 * id then goes through a helper that opens the default endpoint for that call, walks all of its
 * sessions and applies an action to those whose process id matches.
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
        SetIsMutedForProcess(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // If no running process has this name, nothing is muted and no error is raised.
        Process.GetProcessesByName(processName)
            .ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private void SetIsMutedForProcess(bool isMuted, int processId)
    {
        ActForEachAudioSessionControl((s, v) =>
        {
            Log.Info($"Found AudioSession with ProcessId={s.GetProcessID}, rendererDevice={"default"} setting muted={isMuted}, volume={v}");
            v.Mute = isMuted;
        }, processId);
    }

    private static void ActForEachAudioSessionControl(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var deviceEnumerator = new MMDeviceEnumerator();
        using var device = deviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        var sessionManager = device.AudioSessionManager;

        for (var cnt = 0; (cnt < sessionManager.Sessions.Count); ++cnt)
        {
            var sessionControl = sessionManager.Sessions[cnt];
            uint id = 0;
            // Reading a session's process id can throw; the id then stays 0, so that session can
            // only match a requested id of 0.
            try
            {
                id = sessionControl.GetProcessID;
            } catch(Exception){}

            if ((long) id == processId)
            {
                action(sessionControl, sessionControl.SimpleAudioVolume);
            }
        }
    }
}
