/*
 * Mutes or unmutes the audio sessions of one process, or of every process with a given name, on
 * the default multimedia playback device. A name lookup resolves to process ids, and each id runs
 * its own scan of that device's sessions, setting the mute flag on each session whose owning
 * process id matches.
 */
using System;
using System.Diagnostics;
using JetBrains.Annotations;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger,
    IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetMuteForProcess(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // An unknown name yields an empty array, so nothing is muted and no error is raised.
        Process[] processes = Process.GetProcessesByName(processName);
        processes.ForEach(process => SetIsMutedByProcessId(isMuted, process.Id));
    }

    private static void ForEachSessionOfProcess(Action<AudioSessionControl, SimpleAudioVolume> sessionAction, int processId)
    {
        // A new enumerator and device are opened on each call and disposed at its end, so each
        // call sees the current default endpoint.
        using (MMDeviceEnumerator deviceEnumerator = new MMDeviceEnumerator())
        {
            using MMDevice device = deviceEnumerator.GetDefaultAudioEndpoint
                                        (DataFlow.Render, Role.Multimedia);
            for (int i = 0; i < device.AudioSessionManager.Sessions.Count; i++)
            {
                AudioSessionControl session = device.AudioSessionManager.Sessions[i];
                uint sessionProcessId = default;

                // If reading the owning process id throws, the id stays 0, so that session matches
                // only when processId is 0.
                try
                {
                    sessionProcessId = session.GetProcessID;
                }
                catch (Exception)
                {
                }

                if (sessionProcessId == processId)
                {
                    sessionAction(session, session.SimpleAudioVolume);
                }
            }
        }
    }

    private void SetMuteForProcess(bool isMuted, int processId)
    {
        ForEachSessionOfProcess((session, volume) =>
        {
            Log.Info(global::StringTable.GetString(40276) + session.GetProcessID + global::StringTable.GetString(32992) + global::StringTable.GetString(33007) + global::StringTable.GetString(32976) + isMuted + global::StringTable.GetString(32985) + volume);
            volume.Mute = isMuted;
        }, processId);
    }
}
