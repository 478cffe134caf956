/*
 * Mutes or unmutes the audio sessions of one process on the default multimedia playback device.
 * The name-based entry point looks up each running process with that name and passes each id to
 * the id-based path. That path walks the device's sessions and, for each session whose owner
 * matches, logs the session and then sets its Mute flag.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Scaffolding;
namespace TordaLor.Audio.Services;

internal sealed class AudioProcessMuter : global::TordaLor.Scaffolding.DisposableReactiveObjectWithLogger, global::TordaLor.Audio.Services.IProcessAudioController
{
	public void SetIsMutedByProcessId(bool isMuted, int processId)
	{
		SetIsMuted(isMuted, processId);
	}

	public void SetIsMutedByProcessName(bool isMuted, string processName)
	{
		Process.GetProcessesByName(processName).ForEach(process => SetIsMutedByProcessId(isMuted, process.Id));
	}

	private static void ForEachProcessSession(Action<AudioSessionControl, SimpleAudioVolume> action, int processId)
	{
		using var deviceEnumerator = new MMDeviceEnumerator();
		// Each call opens a fresh enumerator and endpoint and disposes them at the end, so only
		// sessions on the current default render device are touched.
		using var device = deviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
		for (var sessionIdx = 0; sessionIdx < device.AudioSessionManager.Sessions.Count; sessionIdx++)
		{
			var audioSessionControl = device.AudioSessionManager.Sessions[sessionIdx];
			// If the owner id cannot be read, the value stays 0, so that session matches only a
			// request for process id 0.
			uint sessionProcessId = 0;
			try
			{
				sessionProcessId = audioSessionControl.GetProcessID;
			}
			catch (Exception)
			{
			}

			if (sessionProcessId == processId)
			{
				action(audioSessionControl, audioSessionControl.SimpleAudioVolume);
			}
		}
	}

	private void SetIsMuted(bool isMuted, int processId)
	{
		ForEachProcessSession(delegate(AudioSessionControl session, SimpleAudioVolume volume)
		{
			Log.Info(global::ResourceStrings.GetString(23200) + session.GetProcessID + global::ResourceStrings.GetString(23235) + global::ResourceStrings.GetString(23059) + global::ResourceStrings.GetString(23068) + isMuted + global::ResourceStrings.GetString(23065) + volume);
			volume.Mute = isMuted;
		}, processId);
	}
}
