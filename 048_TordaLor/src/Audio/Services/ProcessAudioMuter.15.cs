/*
 * Mutes or unmutes the audio sessions of a process on the default multimedia playback device, with
 * the process picked by id or by name. Lookup by name finds every running process with that name
 * and passes each id to the id path. For each call, the id path creates and disposes a device
 * enumerator and sets Mute on every session whose process id matches.
 */
using System;
using System.Diagnostics;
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
        // If no running process has this name, nothing is changed.
        Process.GetProcessesByName(processName).ForEach(delegate(Process process)
        {
            SetIsMutedByProcessId(isMuted, process.Id);
        });
    }
    
    private static void ForEachSessionOfProcess(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
    {
        using var enumerator = new MMDeviceEnumerator();
        using var mmDevice = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (var i = 0; i < mmDevice.AudioSessionManager.Sessions.Count; i++)
        {
            var audioSessionControl = mmDevice.AudioSessionManager.Sessions[i];
            // If reading the session's process id throws, it stays 0, so that session then matches
            // only a requested id of 0.
            var sessionProcessId = 0u;
            try
            {
                sessionProcessId = audioSessionControl.GetProcessID;
            }
            catch (Exception)
            {
            }
            // The uint and the int are compared as long, so a negative processId never matches any
            // session.
            if (sessionProcessId == (long)processId) 
            {
                action(audioSessionControl, audioSessionControl.SimpleAudioVolume);
            }
        }
    }

    private void SetIsMuted(bool isMuted, int processId)
    {
        ForEachSessionOfProcess(delegate(AudioSessionControl sessionControl, SimpleAudioVolume volume)
        {
            Log.Info($"Muting process (id: {sessionControl.GetProcessID}). Mute: {isMuted}, vol: {volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
