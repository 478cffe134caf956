/*
 * Mutes or unmutes the audio sessions that a given process owns on the default playback (render,
 * multimedia) device. A by-name request resolves every running process with that name and sends
 * each one through the by-id path. The two small context classes carry the owner and the mute flag
 * into the delegates used for those loops.
 */
using System.Diagnostics;
using System.Reactive.Disposables;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetIsMuted(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        var context = new ProcessMuteContext
        {
            Owner = this,
            Mute = isMuted,
        };
        // When no process has that name, the array is empty and nothing changes.
        Process.GetProcessesByName(processName).ForEach(new System.Action<Process>(context.MuteProcess));
    }

    /// <summary>
    /// Opens a fresh enumerator and default endpoint on every call and disposes both on return, so
    /// session objects must not be kept past the action.
    /// </summary>
    private static void ForEachProcessSession(System.Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
        using MMDevice device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (int i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            AudioSessionControl session = device.AudioSessionManager.Sessions[i];
            uint sessionProcessId = 0u;
            // If reading the process id throws, it stays 0, and the session is then compared as if
            // owned by process 0.
            try
            { sessionProcessId = session.GetProcessID; }
            catch (System.Exception)
            { }

            // The uint is widened to long before comparing it with the int, so a negative
            // processId never matches, and every matching session of one process gets the action.
            if ((long) sessionProcessId == processId)
            {
                action(session, session.SimpleAudioVolume);
            }
        }
    }

    private void SetIsMuted(bool isMuted, int processId)
    {
        ProcessAudioMuter.ForEachProcessSession(new ProcessAudioMuter.SessionMuteContext
        {
            Owner = this,
            Muted = isMuted,
        }.LogAndSetMute, processId);
    }

    private sealed class ProcessMuteContext
    {
        public ProcessAudioMuter Owner;
        public bool Mute;

        internal void MuteProcess(Process process)
        {
            Owner.SetIsMutedByProcessId(Mute, process.Id);
        }
    }

    private sealed class SessionMuteContext
    {
        internal void LogAndSetMute(AudioSessionControl session, SimpleAudioVolume volume)
        {
            // Logs before the change, so an entry appears even if setting Mute then throws.
            Owner.Log.Info($"Found process session {session.GetProcessID}, Setting IsMuted to {Muted} (Vol: {volume})");
            volume.Mute = Muted;
        }

        public ProcessAudioMuter Owner;
        public bool Muted;
    }
}
