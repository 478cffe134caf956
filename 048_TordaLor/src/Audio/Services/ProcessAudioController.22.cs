/*
 * Mutes or unmutes the audio sessions of a process on the default multimedia playback device. The
 * by-name entry point finds every running process with that name and passes each process id to the
 * by-id path. That path walks the device's sessions and applies the mute to each session whose
 * owning process id matches. Small context objects carry the controller and the mute flag into
 * these per-item callbacks, and each change is logged before the mute is set.
 */
using System;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetSessionMute(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        ProcessMuteContext context = new ProcessMuteContext();
        context.Controller = this;
        context.Mute = isMuted;
        // If no running process has this name, the array is empty and nothing is muted or logged.
        EnumerableExtensions.ForEach(global::System.Diagnostics.Process.GetProcessesByName(processName), new global::System.Action<global::System.Diagnostics.Process>(context.ApplyMuteToProcess));
    }

    private static void ForEachSessionOfProcess(global::System.Action<global::NAudio.CoreAudioApi.AudioSessionControl, global::NAudio.CoreAudioApi.SimpleAudioVolume> sessionAction, int processId)
    {
        global::NAudio.CoreAudioApi.AudioSessionControl session = default (global::NAudio.CoreAudioApi.AudioSessionControl);
        // The enumerator and device are disposed when the loop ends, so every call fetches the
        // current default device and its live session list.
        using (var enumerator = new global::NAudio.CoreAudioApi.MMDeviceEnumerator())
        {
            using (var device = enumerator.GetDefaultAudioEndpoint(global::NAudio.CoreAudioApi.DataFlow.Render, global::NAudio.CoreAudioApi.Role.Multimedia))
            {
                for (var index = 0; index < device.AudioSessionManager.Sessions.Count; index++)
                {
                    session = device.AudioSessionManager.Sessions[index];
                    uint sessionProcessId = 0;
                    // Reading the owning process id can throw for some sessions. Such a session
                    // keeps id 0, so it only matches a request for process id 0.
                    try
                    {
                        sessionProcessId = session.GetProcessID;
                    }
                    catch (global::System.Exception)
                    {
                    }
                    // The uint and int are compared as long values, so a negative processId never
                    // matches any session.
                    if (sessionProcessId == processId)
                    {
                        // One process may own several sessions, so the action can run more than
                        // once per call.
                        sessionAction.Invoke(session, session.SimpleAudioVolume);
                    }
                }
            }
        }
    }

    private void SetSessionMute(bool isMuted, int processId)
    {
        SessionMuteContext context = new SessionMuteContext();
        context.Controller = this;
        context.Mute = isMuted;
        ForEachSessionOfProcess(new global::System.Action<global::NAudio.CoreAudioApi.AudioSessionControl, global::NAudio.CoreAudioApi.SimpleAudioVolume>(context.ApplyMuteToSession), processId);
    }

    private sealed class ProcessMuteContext
    {

        public ProcessAudioController Controller;

        public bool Mute;

        public void ApplyMuteToProcess(global::System.Diagnostics.Process process)
        {
            Controller.SetIsMutedByProcessId(Mute, process.Id);
        }
    }


    private sealed class SessionMuteContext
    {

        public ProcessAudioController Controller;

        public bool Mute;

        /// <summary>
        /// Logs the session's process id, the requested flag and the volume object before the
        /// change, so the log line is still written if setting Mute throws.
        /// </summary>
        public void ApplyMuteToSession(global::NAudio.CoreAudioApi.AudioSessionControl session, global::NAudio.CoreAudioApi.SimpleAudioVolume volume)
        {
            global::TordaLor.Logging.IFluentLog log = Controller.Log;
            global::System.Runtime.CompilerServices.DefaultInterpolatedStringHandler message = new global::System.Runtime.CompilerServices.DefaultInterpolatedStringHandler(37, 4);
            message.AppendLiteral(global::ResourceStrings.GetString(9688));
            message.AppendFormatted<uint>(session.GetProcessID);
            message.AppendLiteral(global::ResourceStrings.GetString(9639));
            message.AppendFormatted(global::ResourceStrings.GetString(9644));
            message.AppendLiteral(global::ResourceStrings.GetString(9303));
            message.AppendFormatted<bool>(Mute);
            message.AppendLiteral(global::ResourceStrings.GetString(9298));
            message.AppendFormatted<global::NAudio.CoreAudioApi.SimpleAudioVolume>(volume);
            log.Info(message.ToStringAndClear());
            volume.Mute = Mute;
        }
    }
}
