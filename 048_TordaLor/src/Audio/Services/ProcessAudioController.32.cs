/*
 * Mutes or unmutes the audio sessions of processes on the default playback device. A process name
 * is resolved to every matching process id, and each id starts a fresh scan of that device's
 * sessions. Every session whose process id equals the id gets its volume's Mute flag set.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool mute, int pid)
    {
        ModifyAudioSessions((x, volume) =>
        {
            Log.Info($"Muting process {x.GetProcessID} ({"DisplayName"}): {mute}, process volume: {volume}");
            volume.Mute = mute;
        }, pid);
    }

    public void SetIsMutedByProcessName(bool mute, string processName)
    {
        Process.GetProcessesByName(processName)
            .ForEach(process => SetIsMutedByProcessId(mute, process.Id));
    }

    private static void ModifyAudioSessions(Action<AudioSessionControl, SimpleAudioVolume> action, int pid)
    {
        AudioSessionControl? session;
        using var mmDeviceEnumerator = new MMDeviceEnumerator();
        // Only the default render endpoint for the multimedia role is scanned, so sessions on
        // other output devices are left as they are.
        using var speakers = mmDeviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < speakers.AudioSessionManager.Sessions.Count; i++)
        {
            session = speakers.AudioSessionManager.Sessions[i];
            // A session whose process id can't be read keeps 0 here, so it matches only a
            // requested pid of 0.
            uint x = 0;
            try
            {
                x = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            if (x == pid)
            {
                action(session, session.SimpleAudioVolume);
            }
        }
    }
}
