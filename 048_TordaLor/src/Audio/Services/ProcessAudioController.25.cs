/*
 * Mutes or unmutes a process's audio on the default multimedia playback device, either by process
 * id or for every running process with a given name. Both paths end in one scan of that device's
 * audio sessions, which changes the mute state of each session whose owning process id matches.
 */
namespace TordaLor.Audio.Services;

using System;
using NAudio.CoreAudioApi;
using System.Diagnostics;
using TordaLor.Scaffolding;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool muted, int processId)
    {
        ForProcessId(muted, processId);
    }

    public void SetIsMutedByProcessName(bool muted, string processName)
    {
        // Each process found gets its own scan of the sessions, so a name with no running process
        // changes nothing.
        Process.GetProcessesByName(processName).ForEach(process => SetIsMutedByProcessId(muted, process.Id));
    }

    private static void ForProcessId(int processId, Action<AudioSessionControl, SimpleAudioVolume> fx)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            // A session whose process id can't be read keeps 0, so it matches only when processId
            // is 0.
            uint sessionId = 0;
            try
            {
                sessionId = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (sessionId == processId)
            {
                fx(session, session.SimpleAudioVolume);
            }
        }
    }

    private void ForProcessId(bool muted, int processId)
    {
        ForProcessId(
            processId,
            (control, volume) =>
            {
                Log.Info($"[{nameof(GetType)}] Changing mute state for process:[{control.GetProcessID}]; muted: {muted}; control: {volume}");
                volume.Mute = muted;
            });
    }
}
