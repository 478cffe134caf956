/*
 * Mutes or unmutes the audio sessions of one process, or of every process with a given name, on
 * the default multimedia playback endpoint. A name is turned into process ids, and each id runs
 * its own scan of that endpoint's sessions. The mute flag is set only on sessions whose process id
 * matches. A device enumerator and endpoint are created for each scan and disposed when it ends.
 */
using NAudio.CoreAudioApi;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        ModifyActiveSessions((audioSessionControl, simpleAudioVolume) =>
        {
            Log.Info(
                $"Processing ProcessId: {audioSessionControl.GetProcessID}, IsMuted: {isMuted}, SimpleAudioVolume: {simpleAudioVolume}");
            simpleAudioVolume.Mute = isMuted;
        }, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // Each matching process starts a separate session scan, and a name that matches no process
        // changes nothing.
        System.Diagnostics.Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void ModifyActiveSessions(Action<AudioSessionControl, SimpleAudioVolume> handler, int processId)
    {
        using var mmDeviceEnumerator = new MMDeviceEnumerator();
        using var devices = mmDeviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for(var i = 0; i < devices.AudioSessionManager.Sessions.Count; i++)
        {
            var session = devices.AudioSessionManager.Sessions[i];
            // If a session's process id can't be read, it stays 0, so that session matches only
            // when the requested process id is 0.
            uint sessionProcessId = 0;
            try
            {
                sessionProcessId = session.GetProcessID;
            }
            catch (Exception)
            {
                // ignored
            }
                
            if (sessionProcessId != processId)
            {
                continue;
            }
                
            handler(session, session.SimpleAudioVolume);
        }
    }
}
