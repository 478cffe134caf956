/*
 * Keeps an observable list of microphone lines: an "All" entry followed by each active audio
 * capture endpoint. Fresh enumerations are merged into a DynamicData source list by adding and
 * removing only the differences. A notification client can also be registered with the endpoint
 * enumerator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using DynamicData;
using DynamicData.Binding;
using Microsoft.Win32;
using NAudio.CoreAudioApi;
using TordaLor.Audio.Models;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using ReactiveUI;
using TordaLor.Audio;

namespace TordaLor.Audio.Models
{
    internal sealed class MicrophoneProvider : DisposableReactiveObject, IMicrophoneProvider
    {
        private static readonly IFluentLog Log = typeof(MicrophoneProvider).PrepareLogger();
        private readonly SourceList<MicrophoneLineData> microphonesSource;
        private readonly MultimediaNotificationClient notificationClient;
        private readonly MMDeviceEnumerator enumerator;
        private readonly ReadOnlyObservableCollection<MicrophoneLineData> microphones;

        /// <summary>
        /// Enumerates the active capture endpoints again on every call and matches on the exact
        /// device ID, returning null when none matches.
        /// </summary>
        public MMDevice GetMixerControl(string deviceId)
        {
            return EnumerateMMDevice().FirstOrDefault(x => x.ID == deviceId);
        }

        public ReadOnlyObservableCollection<MicrophoneLineData> Microphones => microphones;

        private IEnumerable<MicrophoneLineData> EnumerateMicrophoneLines()
        {
            // The "All" entry always comes first, so any enumeration of lines includes it even
            // when no capture device is active.
            yield return MicrophoneLineData.All;
            foreach (var device in EnumerateMMDevice())
            {
                yield return new MicrophoneLineData(device.ID, device.FriendlyName);
            }
        }
        private IEnumerable<MMDevice> EnumerateMMDevice()
        {
            return enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
        }

        private void EnsureNotificationClient()
        {
            Log.Debug($"[Registring notification client](notifier: {enumerator})");
            // A nonzero result counts as failure and aborts with an exception rather than
            // continuing without device notifications.
            var result = enumerator.RegisterEndpointNotificationCallback(notificationClient);
            if (result != 0)
                throw new ApplicationException($"[Failed to register notification client](notifier: {enumerator}) Result: {result}");
            Log.Debug($"[Notification client registered](notifier: {enumerator})");
        }

        /// <summary>
        /// The Unit argument is ignored, and the lazy sequence means the devices are enumerated
        /// only when the caller iterates the result.
        /// </summary>
        private IEnumerable<MicrophoneLineData> ResetMicrophones(Unit _)
        {
            var devices = EnumerateMicrophoneLines();
            return devices;
        }

        private void UpdateMicrophonesSource(IEnumerable<MicrophoneLineData> newDevices)
        {
            Log.Debug($"[Previous Microphones]{microphonesSource.Items.DumpToTable()}\n[New Microphones]{newDevices.DumpToTable()}");
            // Additions and removals are set differences by the item's equality. For example, with
            // previous {All, A, B} and new {All, B, C}, C is added and A removed, while All and B
            // stay untouched.
            var toAdd = newDevices.Except(microphonesSource.Items).ToArray();
            if (toAdd.Any())
            {
                Log.Debug($"[Adding microphones]{toAdd.DumpToTextRaw()}");
                microphonesSource.AddRange(toAdd);
            }
            
            // This runs after the additions, but the added items come from newDevices, so they are
            // never removed here.
            var mustRemove = microphonesSource.Items.Except(newDevices).ToArray();
            if (mustRemove.Any())
            {
                Log.Debug($"[Removing microphones]{mustRemove.DumpToTextRaw()}");
                microphonesSource.RemoveMany(mustRemove);
            }
        }
    }
}
