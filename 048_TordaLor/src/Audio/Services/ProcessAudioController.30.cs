/*
 * Mutes or unmutes the audio sessions that belong to a process on the default multimedia playback
 * device. A process name is first turned into the ids of every running process with that name.
 * Each id is then matched against the owning process of every session, and the mute flag is set on
 * each session that matches.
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
        SetIsMutedForProcessSessions(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // A name with no running process gives an empty array, so nothing changes; several
        // processes sharing the name are handled one by one.
        Process.GetProcessesByName(processName).ForEach(process => SetIsMutedByProcessId(isMuted, process.Id));
    }

    private static void ForEachProcessSession(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var mMDeviceEnumerator = new MMDeviceEnumerator();
        // Only the default render endpoint for the multimedia role is searched, so sessions on
        // other output devices keep their mute state.
        using var mMDevice = mMDeviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var sessionIndex = 0; sessionIndex < mMDevice.AudioSessionManager.Sessions.Count; sessionIndex++)
        {
            var audioSessionControl = mMDevice.AudioSessionManager.Sessions[sessionIndex];
            // If reading the owning process throws, the id stays 0, so that session matches only a
            // request for process 0.
            var sessionProcessId = 0u;
            try
            {
                sessionProcessId = audioSessionControl.GetProcessID;
            }
            catch (Exception)
            {
            }

            // The uint and int are both widened to long for this comparison, so a negative
            // processId never matches any session.
            if (sessionProcessId == processId)
            {
                action(audioSessionControl, audioSessionControl.SimpleAudioVolume);
            }
        }
    }

    private void SetIsMutedForProcessSessions(bool isMuted, int processId)
    {
        ForEachProcessSession(delegate(AudioSessionControl session, SimpleAudioVolume volume)
        {
            Log.Info(
                $"Setting mute flag to ${session.GetProcessID} | {nameof(SimpleAudioVolume.Mute)}: {isMuted}, {volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
