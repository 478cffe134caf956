/*
 * Mutes or unmutes the audio sessions of one process id, or of every process with a given name, on
 * the default multimedia playback device. The name path looks up matching processes and hands each
 * id to the id path. The id path opens the default render endpoint on each call, walks its session
 * list and sets Mute on the volume of each session whose owner id matches.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetMute(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void ForEachSessionOfProcess(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        // The enumerator and the device are disposed when the method returns, so no device state
        // is kept between calls.
        using var sessionEnumerator = new MMDeviceEnumerator();
        using var defaultDeviceSessions = sessionEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < defaultDeviceSessions.AudioSessionManager.Sessions.Count; i++)
        {
            var session = defaultDeviceSessions.AudioSessionManager.Sessions[i];

            // If the owner id can't be read, it stays 0, so that session matches only a request
            // for process id 0.
            var sessionProcessId = 0u;
            try
            {
                sessionProcessId = session.GetProcessID;
            }
            catch (Exception)
            {
            }

            // The uint and int are both widened to long, so a negative processId never matches.
            if (sessionProcessId != processId)
            {
                continue;
            }

            action(session, session.SimpleAudioVolume);
        }
    }
    
    private void SetMute(bool mute, int processId)
    {
        ForEachSessionOfProcess(
            (session, volume) =>
            {
                Log.Info($"Set mute: {session.GetProcessID} {volume}, requested mute: {mute}, current: {volume}");
                volume.Mute = mute;
            }, processId);
    }
}
