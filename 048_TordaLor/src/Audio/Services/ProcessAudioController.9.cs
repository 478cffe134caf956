/*
 * Mutes or unmutes the audio sessions of one process on the default playback device (render flow,
 * multimedia role), found either by process id or by process name. A name lookup runs each
 * matching process through ProcessMuteContext.MuteProcess, which calls back into the id path, so
 * both routes end in ForEachProcessSession. That method walks the device's sessions and hands each
 * one whose process id matches to SessionMuteContext.LogAndMute, which logs the session's current
 * volume state and then sets its mute flag.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using NAudio.CoreAudioApi;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetIsMuted(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // The context object carries the owner and the mute flag into the per-process callback.
        var context = new ProcessAudioController.ProcessMuteContext();
        context.Owner = this;
        context.IsMuted = isMuted;
        Process
            .GetProcessesByName(processName)
            .ForEach(context.MuteProcess);
    }

    private static void ForEachProcessSession(Action<AudioSessionControl, SimpleAudioVolume> sessionAction, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        // Each call opens a fresh enumerator and endpoint, so sessions on other output devices are
        // never touched.
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var sessionIdx = 0; sessionIdx < device.AudioSessionManager.Sessions.Count; sessionIdx++)
        {
            var session = device.AudioSessionManager.Sessions[sessionIdx];
            // If reading the id throws, it stays 0, so that session matches only when processId is
            // 0.
            uint sessionProcessId = 0;
            try
            {
                sessionProcessId = session.GetProcessID;
            }
            catch (Exception)
            {
                // swallow some exceptions
            }

            // The uint and int are both widened to long for the comparison, so a negative
            // processId never matches.
            if (sessionProcessId == processId)
            {
                sessionAction(session, session.SimpleAudioVolume);
            }
        }
    }

    private void SetIsMuted(bool isMuted, int processId)
    {
        ForEachProcessSession(new SessionMuteContext()
        {
            Owner = this, IsMuted = isMuted
        }.LogAndMute, processId);
    }

    private sealed class ProcessMuteContext
    {
        public ProcessAudioController Owner;
        public bool IsMuted;
        public ProcessMuteContext()
        {
        }

        internal void MuteProcess(Process process)
        {
            Owner.SetIsMutedByProcessId(IsMuted, process.Id);
        }
    }

    private sealed class SessionMuteContext
    {
        public ProcessAudioController Owner;
        public bool IsMuted;
        public SessionMuteContext()
        {
        }

        internal void LogAndMute(AudioSessionControl session, SimpleAudioVolume volume)
        {
            // The log reads the process id from the session again and prints a fixed "n/a" in
            // place of a process name.
            Owner.Log.Info($"{$"Setting audio muted for process {session.GetProcessID} ({"n/a"}) to {IsMuted}. Current audio (previous) state: {volume}"}");
            volume.Mute = IsMuted;
        }
    }
}
