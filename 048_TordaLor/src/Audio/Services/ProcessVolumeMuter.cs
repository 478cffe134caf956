using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

/// <summary>
/// This class allows you to mute other processes
/// </summary>
internal sealed class ProcessVolumeMuter : DisposableReactiveObjectWithLogger,
                                     IProcessAudioController
{
    /// <summary>
    /// This function  modify the volume of each audio session(By processID)
    /// in this audio device
    /// </summary>
    /// <param name="isMuted">Mute or unmute</param>
    /// <param name="processId">Id of the process whose sessions are changed</param>
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        ModifyAudioSessionVolume((control, volume) =>
                                 {
                                     Log.Info($"Process {control.GetProcessID} - {"DisplayName"}: NewMute {isMuted}, Volume: {volume}");
                                     volume.Mute = isMuted;
                                 }, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // Each running process of that name is handled by its own id; if none is running, nothing
        // changes.
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    /// <summary>
    /// This function enumerates the audio sessions and adjusts the volume for each session
    /// by calling the callback passed by the caller(By processID).
    /// </summary>
    /// <param name="action">A callback that will be called by this function
    /// handles the volume of each session.</param>
    private static void ModifyAudioSessionVolume(
        Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        // The default playback device is fetched anew on each call, so a later change of default
        // device applies from the next call.
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        var sessionEnumerator = device.AudioSessionManager.Sessions;

        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var control = sessionEnumerator[i];
            var pid = 0u;

            // A session whose owner id can't be read keeps pid 0, so it is only handled when
            // processId is 0.
            try
            {
                pid = control.GetProcessID;
            }
            catch (Exception)
            {
                //no worries
            }

            // uint compared with int is done as long, so a negative processId never matches.
            if (pid == processId)
                action(control, control.SimpleAudioVolume);
        }
    }
}
