/*
 * Mutes or unmutes the audio sessions of one process on the default multimedia playback device, or
 * of every process with a given name. The by-name method finds the matching processes and calls
 * the by-id method for each one. The by-id method walks the sessions through GetAudioSessions and
 * sets Mute in its callback. The device and enumerator are disposed when that walk ends, so
 * session objects are used only inside the callback.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;
using Unity;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        GetAudioSessions((sessionControl, _) =>
        {
            Log.Info($"Setting ProcessAudio.IsMuted for ({sessionControl.GetProcessID} / {sessionControl.DisplayName}) to {isMuted}: {_}");
            _.Mute = isMuted;
        }, processId);

    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // If no running process has this name, the loop runs zero times and nothing changes.
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void GetAudioSessions(Action<AudioSessionControl, SimpleAudioVolume> callback, int pid)
    {
        using (var deviceEnumr = new MMDeviceEnumerator())
        using (var device = deviceEnumr.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia))
        {
            for (int i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
            {
                var session = device.AudioSessionManager.Sessions[i];
                // The id stays 0 when reading it throws, so such a session is skipped unless pid
                // is 0.
                uint processId = 0;
                try
                { 
                processId = session.GetProcessID;
                }
                catch (Exception)
                {
                }
                if (processId == pid)
                {
                    callback(session, session.SimpleAudioVolume);
                }
            }
        }
    }
}
