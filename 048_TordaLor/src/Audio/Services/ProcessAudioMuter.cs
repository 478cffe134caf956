/*
 * Mutes or unmutes the audio sessions of one process ID, or of every process with a given name, on
 * the default multimedia playback device. The by-name path looks up matching processes and sends
 * each process's Id through the by-ID path. The by-ID path opens a fresh device enumerator, scans
 * every session on that endpoint and applies a logging mute setter to the sessions whose process
 * ID matches. Small context classes carry the controller and the wanted mute flag into these
 * per-item callbacks, and nothing is kept between calls.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    /// <summary>
    /// Only sessions on the default render endpoint at the moment of the call are changed, so a
    /// process with no session there is left untouched without error.
    /// </summary>
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetProcessMuted(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        var context = new ProcessAudioMuter.MuteByIdContext();
        context.Controller = this;
        context.IsMuted = isMuted;
        // Each found process is handled on its own through its Id, and an empty lookup result
        // changes nothing.
        TordaLor.Scaffolding.EnumerableExtensions.ForEach<System.Diagnostics.Process>(System.Diagnostics.Process.GetProcessesByName(processName), new System.Action<System.Diagnostics.Process>(context.MuteProcess));
    }

    private static void ForEachProcessSession(System.Action<NAudio.CoreAudioApi.AudioSessionControl, NAudio.CoreAudioApi.SimpleAudioVolume> sessionAction, int processId)
    {
        // The enumerator and device are disposed when the method returns, so callbacks must not
        // keep the session or volume objects.
        using var deviceEnumerator = new MMDeviceEnumerator();
        using var device = deviceEnumerator.GetDefaultAudioEndpoint(NAudio.CoreAudioApi.DataFlow.Render, NAudio.CoreAudioApi.Role.Multimedia);
        // The count is read again on every pass rather than cached once.
        for (var sessionIndex = 0; sessionIndex < device.AudioSessionManager.Sessions.Count; sessionIndex++)
        {
            var audioSession = device.AudioSessionManager.Sessions[sessionIndex];
            // If reading the owner throws, the ID stays 0, so a call with processId 0 also reaches
            // those sessions.
            uint sessionProcessId = 0u;
            try
            {
                sessionProcessId = audioSession.GetProcessID;
            }
            catch (System.Exception)
            {
            }

            // The uint and int are compared after both widen to long, so a negative processId such
            // as -1 never matches.
            if (sessionProcessId == processId)
            {
                sessionAction(audioSession, audioSession.SimpleAudioVolume);
            }
        }
    }

    private void SetProcessMuted(bool isMuted, int processId)
    {
        var context = new ProcessAudioMuter.SessionMuteContext();
        context.Controller = this;
        context.IsMuted = isMuted;
        ForEachProcessSession(new System.Action<NAudio.CoreAudioApi.AudioSessionControl, NAudio.CoreAudioApi.SimpleAudioVolume>(context.SetSessionMute), processId);
    }

    public ProcessAudioMuter()
    {
    }

    private sealed class MuteByIdContext
    {
        public ProcessAudioMuter Controller;
        public bool IsMuted;

        public MuteByIdContext()
        {
        }

        internal void MuteProcess(System.Diagnostics.Process process)
        {
            Controller.SetIsMutedByProcessId(IsMuted, process.Id);
        }
    }

    private sealed class SessionMuteContext
    {
        public ProcessAudioMuter Controller;
        public bool IsMuted;

        public SessionMuteContext()
        {
        }

        internal void SetSessionMute(NAudio.CoreAudioApi.AudioSessionControl audioSession, NAudio.CoreAudioApi.SimpleAudioVolume volume)
        {
            TordaLor.Logging.IFluentLog log;
            System.Runtime.CompilerServices.DefaultInterpolatedStringHandler messageBuilder;
            log = Controller.Log;
            messageBuilder = new System.Runtime.CompilerServices.DefaultInterpolatedStringHandler(37, 4);
            // The message text comes from a string table and carries the session's process ID, the
            // requested flag and the volume object.
            messageBuilder.AppendLiteral(global::LocalizedStrings.tubmyutril(12396));
            messageBuilder.AppendFormatted<uint>(audioSession.GetProcessID);
            messageBuilder.AppendLiteral(global::LocalizedStrings.tubmyutril(12404));
            messageBuilder.AppendFormatted(global::LocalizedStrings.tubmyutril(12303));
            messageBuilder.AppendLiteral(global::LocalizedStrings.tubmyutril(12292));
            messageBuilder.AppendFormatted<bool>(IsMuted);
            messageBuilder.AppendLiteral(global::LocalizedStrings.tubmyutril(12313));
            messageBuilder.AppendFormatted<NAudio.CoreAudioApi.SimpleAudioVolume>(volume);
            log.Info(messageBuilder.ToStringAndClear());
            // The log line is written before the change, so it appears even if setting Mute fails.
            volume.Mute = IsMuted;
        }
    }
}
