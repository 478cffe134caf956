/*
 * Mutes or unmutes the audio sessions of one process on the default multimedia playback device, or
 * of every running process with a given name, which is resolved to process ids and handled one id
 * at a time. Each call opens its own device enumerator and endpoint and disposes them when the
 * loop ends.
 */
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        // Every matching session is muted, since one process can own several sessions.
        LoopThroughAudioSessions((ctrl, volume) => { Log.Info($"Processing audio session of {ctrl.GetProcessID}; IsSystem: {ctrl.IsSystemSoundsSession}; CurrentIsMuted: {isMuted}"); volume.Mute = isMuted; }, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // A name with no running process does nothing.
        Process.GetProcessesByName(processName).ForEach(proc => SetIsMutedByProcessId(isMuted, proc.Id));
    }

    private static void LoopThroughAudioSessions(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var audioEnumerator = new MMDeviceEnumerator();
        using var device = audioEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);

        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var sessionCtrl = device.AudioSessionManager.Sessions[i];
            var currentProcessId = 0u;

            try
            {
                // Unreadable ids stay 0, so those sessions match only when processId is 0.
                currentProcessId = sessionCtrl.GetProcessID;
            }
            catch (Exception)
            {
                // ignored
            }

            if (currentProcessId == processId)
            {
                action(sessionCtrl, sessionCtrl.SimpleAudioVolume);
            }
        }
    }
}
