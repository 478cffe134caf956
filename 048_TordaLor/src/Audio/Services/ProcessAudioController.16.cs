/*
 * Mutes or unmutes the audio sessions of a process on the default multimedia playback device,
 * using NAudio's Core Audio wrappers. Calls by name look up every running process with that name
 * and pass each id to the by-id path. That path walks the device's sessions and sets Mute on each
 * session whose process id matches. Every call creates and disposes its own enumerator and device,
 * so calls share no state.
 */
using System;
using System.Diagnostics;
using System.Linq;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetIsMutedByProcessIdInternal(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // Each process with the name is handled on its own; when no process matches, nothing is
        // changed.
        Process.GetProcessesByName(processName).ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
    }

    private static void ExecuteForAudioControl(Action<AudioSessionControl, SimpleAudioVolume> execute, int mainModuleWmodifyProcessId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);

        var i = 0;
        while (true)
        {
            // The session count is read again on every pass, and the loop ends once the index
            // reaches it.
            if (i >= device.AudioSessionManager.Sessions.Count)
            {
                break;
            }

            var cur = device.AudioSessionManager.Sessions[i];
            uint curProcessId = 0;
            // If reading the id throws, it stays 0, so that session matches only a requested id of
            // 0.
            try
            {
                curProcessId = cur.GetProcessID;
            }
            catch (Exception e)
            {
            }

            // The uint and int are both widened to long here, so a negative processId never
            // matches.
            if (curProcessId == mainModuleWmodifyProcessId)
            {
                execute(cur, cur.SimpleAudioVolume);
            }

            ++i;
        }
    }

    private void SetIsMutedByProcessIdInternal(bool isMuted, int processId)
    {
        ExecuteForAudioControl(
            (session, _) =>
            {
                var log = Log;
                log.Info($"Setting process {session.GetProcessID} audio control IsMuted via NAudio, session displayName:{session.DisplayName},  isMuted: {isMuted}, audio controller {_}");
                _.Mute = isMuted;
            }, processId);
    }
}
