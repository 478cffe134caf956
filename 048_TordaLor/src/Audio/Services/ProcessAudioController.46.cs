/*
 * Mutes or unmutes the audio sessions of given processes on the default multimedia playback
 * device. A process name is first resolved to every running process with that name, and each
 * process id then goes through SetIsMuted. GetSessionByProcessId walks the device's sessions and
 * passes each matching session to a callback. The callback writes the session's Mute flag.
 */
using System;
using System.Diagnostics;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System.Linq;
namespace TordaLor.Audio.Services
{
    /// <summary>
    /// Defines the <see cref="ProcessAudioController" />
    /// </summary>
    internal sealed class ProcessAudioController : DisposableReactiveObjectWithLogger, IProcessAudioController
    {
        /// <summary>
        /// Sets IsMuted property value
        /// </summary>
        /// <inheritdoc />
        public void SetIsMutedByProcessId(bool isMuted, int processId)
        {
            SetIsMuted(isMuted, processId);
        }

        /// <summary>
        /// Sets IsMuted property value
        /// </summary>
        /// <inheritdoc />
        public void SetIsMutedByProcessName(bool isMuted, string processNames)
        {
            // Every running process with this name is muted or unmuted in turn; if none match,
            // nothing happens.
            Process.GetProcessesByName(processNames)
                .ForEach(x => SetIsMutedByProcessId(isMuted, x.Id));
        }

        /// <summary>
        /// The GetSessionByProcessId
        /// </summary>
        /// <param name="handler">The handler<see cref="Action{AudioSessionControl, SimpleAudioVolume}"/></param>
        /// <param name="process">The process<see cref="int"/></param>
        private static void GetSessionByProcessId(Action<AudioSessionControl, SimpleAudioVolume> handler, int process)
        {
            // Both the enumerator and the endpoint are disposed when the method returns, so the
            // handler must finish its work on the session before then.
            using var mmde = new MMDeviceEnumerator();
            using var device = mmde.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);

            int i = 0;
            AudioSessionControl asc;
            // Count is read again on each pass rather than cached.
            while (i < device.AudioSessionManager.Sessions.Count)
            {
                asc = device.AudioSessionManager.Sessions[i];
                uint pid = 0;
                try
                {
                    // If reading the id throws, pid stays 0, so that session can match only when
                    // the requested id is 0.
                    pid = asc.GetProcessID;
                }
                catch (Exception)
                {
                }

                // This compares uint with int, so a negative id never matches; several sessions of
                // one process all reach the handler.
                if (pid == process)
                    handler(asc, asc.SimpleAudioVolume);

                ++i;
            }
        }

        /// <summary>
        /// The SetIsMuted
        /// </summary>
        /// <param name="isMuted">The isMuted<see cref="bool"/></param>
        /// <param name="processId">The processId<see cref="int"/></param>
        private void SetIsMuted(bool isMuted, int processId)
        {
            GetSessionByProcessId(
                (x, ad) =>
                {
                    Log.Info($"Found matching process: {x.GetProcessID}, new isMuted value: {isMuted}, object: {ad}");
                    // Only the session's own volume object changes; the device master mute is left
                    // alone.
                    ad.Mute = isMuted;
                },
                processId);
        }
    }
}
