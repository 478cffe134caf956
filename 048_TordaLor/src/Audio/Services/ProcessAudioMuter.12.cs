/*
 * Mutes or unmutes the audio sessions on the default multimedia playback device that belong to a
 * given process id. The by-name entry point finds every running process with that name and sends
 * each id through the same per-id path. Each scan opens a new device enumerator and endpoint, and
 * both are disposed when the scan ends.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int pid)
    {
        SetIsMuted(isMuted, pid);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        Process.GetProcessesByName(processName)
            .ForEach(process => SetIsMutedByProcessId(isMuted, process.Id));
    }

    private static void ProcessAudioControllers(Action<AudioSessionControl, SimpleAudioVolume> callback, int pid)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);

        AudioSessionControl session;
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            session = device.AudioSessionManager.Sessions[i];
            uint processId = 0;
            try
            {
                // Reading the process id can throw for some sessions. Such a session keeps id 0,
                // so it is skipped unless pid is 0.
                processId = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (processId == pid)
            {
                callback(session, session.SimpleAudioVolume);
            }
        }
    }

    private void SetIsMuted(bool isMuted, int pid)
    {
        ProcessAudioControllers((session, controller) =>
        {
            Log.Info($"[AppSoundController] Muting: {session.GetProcessID} {nameof(isMuted)} {isMuted} {controller}");
            controller.Mute = isMuted;
        }, pid);
    }
}
