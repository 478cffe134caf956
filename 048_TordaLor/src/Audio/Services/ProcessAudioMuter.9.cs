/*
 * Mutes or unmutes the audio sessions of a process on the default multimedia playback device. A
 * call by name looks up every running process with that name and passes each id to the call by id.
 * That call hands a per-session action to a shared helper, which scans the device's sessions and
 * applies the action to each session whose process id matches.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Services;

internal sealed class ProcessAudioMuter : DisposableReactiveObjectWithLogger, IProcessAudioController
{
    public void SetIsMutedByProcessId(bool isMuted, int processId)
    {
        SetIsMuted(delegate(AudioSessionControl _, SimpleAudioVolume volume)
        {
            Log.Info($"Setting session volume #{_.GetProcessID} into {"volume"}: {isMuted} (raw instance: {volume}");
            volume.Mute = isMuted;
        }, processId);
    }

    public void SetIsMutedByProcessName(bool isMuted, string processName)
    {
        Process.GetProcessesByName(processName).ForEach(delegate(Process x)
        {
            SetIsMutedByProcessId(isMuted, x.Id);
        });
    }

    private static void SetIsMuted(Action<AudioSessionControl, SimpleAudioVolume> setIsMutedAction, int processId)
    {
        using MMDeviceEnumerator mMDeviceEnumerator = new MMDeviceEnumerator();
        using (MMDevice mMDevice = mMDeviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia))
        {
            for (int i = 0; i < mMDevice.AudioSessionManager.Sessions.Count; i++)
            {
                AudioSessionControl audioSessionControl = mMDevice.AudioSessionManager.Sessions[i];
                // If reading a session's id throws, the id stays 0, so that session matches only a
                // request for process id 0; a negative processId never matches the unsigned id.
                uint num = 0u;
                try
                {
                    num = audioSessionControl.GetProcessID;
                }
                catch (Exception)
                {
                }
                if (num == processId)
                {
                    setIsMutedAction(audioSessionControl, audioSessionControl.SimpleAudioVolume);
                }
            }
        }
    }
}
