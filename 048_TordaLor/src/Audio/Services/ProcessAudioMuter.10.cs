/*
 * Mutes or unmutes the audio sessions of a process on the default multimedia playback device.
 * Requests by name are turned into one call per matching process id. Each call opens and disposes
 * its own device enumerator and device, walks every session, and applies a mute action to those
 * owned by the process.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using TordaLor.Native;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetIsMutedForProcess(isMuted, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        // Every running process with this name is handled; if none match, nothing happens.
        Process.GetProcessesByName(processName).ForEach(process => SetIsMutedByProcessId(isMuted, process.Id));
    }

    private static void ForEachProcessSession(Action<AudioSessionControl, SimpleAudioVolume> sessionAction, int processId)
    {
        using MMDeviceEnumerator mMDeviceEnumerator = new MMDeviceEnumerator();
        using MMDevice mMDevice = mMDeviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
        for (int i = 0; i < mMDevice.AudioSessionManager.Sessions.Count; i++)
        {
            AudioSessionControl audioSessionControl = mMDevice.AudioSessionManager.Sessions[i];
            // A session whose process id cannot be read keeps 0, so it can only match a request
            // for process id 0.
            uint num = 0u;
            try
            {
                num = audioSessionControl.GetProcessID;
            }
            catch (Exception)
            {
            }

            // The uint and int are compared as long, so a negative process id never matches any
            // session.
            if (num == processId)
            {
                sessionAction(audioSessionControl, audioSessionControl.SimpleAudioVolume);
            }
        }
    }

    private void SetIsMutedForProcess(bool isMuted, int processId)
    {
        ForEachProcessSession(delegate (AudioSessionControl session, SimpleAudioVolume volume)
        {
            // The log line is written before the mute flag changes, so it shows the volume state
            // beforehand.
            Log.Info($"Setting mute for process {session.GetProcessID} ({session.DisplayName}) to '{isMuted}': {volume}");
            volume.Mute = isMuted;
        }, processId);
    }
}
