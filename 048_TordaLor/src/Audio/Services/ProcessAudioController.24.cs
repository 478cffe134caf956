/*
 * Mutes or unmutes audio per process: a name resolves to every running process with that name, and
 * each id is matched against audio sessions on the default playback device, setting the mute flag
 * on each matching session.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId) => SetMuteByProcessId(isMuted, processId);

    /// <summary>
    /// Each process found for the name is handled separately, so every instance is affected; no
    /// match changes nothing.
    /// </summary>
    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        Process.GetProcessesByName(processName)
            .ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }
        
    private static void EnumerateSessions(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        // Both are disposed when the method returns, so sessions are used only inside the
        // callback.
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
            
            
        for (var i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
        {
            var session = device.AudioSessionManager.Sessions[i];
            // If reading the process id throws, id stays 0 and the session is compared as process
            // 0.
            uint id = default;
            try
            {
                id = session.GetProcessID;
            }
            catch (Exception)
            {
            }
                
            // The int and uint are compared as long values, so a negative processId never matches.
            if (processId != id)
            {
                continue;
            }
            action(session, session.SimpleAudioVolume);
        }
    }
        
    private void SetMuteByProcessId(bool isMuted, int processId)
    {
        EnumerateSessions((session, simpleAudioVolume) =>
        {
            Log.Info($"Settings volume for process {session.GetProcessID}: {"unknown process"}, Muted: {isMuted}, vol: {simpleAudioVolume}");
            simpleAudioVolume.Mute = isMuted;
        }, processId);
    }
}
