/*
 * Tracks the active audio capture endpoints reported by an NAudio MMDeviceEnumerator and mirrors
 * them into a DynamicData source list, exposed as a read-only observable collection of microphone
 * lines. Each listing is built lazily and starts with the MicrophoneLineData.All entry, followed
 * by one entry per active capture device. UpdateListSource reconciles the list with a fresh
 * listing, so entries that are still present stay in place. A notification client can be
 * registered with the enumerator, and a failed registration throws.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using DynamicData;
using NAudio.CoreAudioApi.Interfaces;
using IDeviceNotificationClient = NAudio.CoreAudioApi.Interfaces.IMMNotificationClient;

namespace TordaLor.Audio.Models
{
    internal sealed class MicrophoneProvider : DisposableReactiveObject, IMicrophoneProvider
    {
        private static readonly IFluentLog Log = typeof(MicrophoneProvider).PrepareLogger();

        private static readonly TimeSpan StabilizationTimeout = TimeSpan.FromMilliseconds(300);
        private static readonly TimeSpan RefreshPeriod = TimeSpan.FromSeconds(1);

        private readonly SourceList<MicrophoneLineData> microphoneDevices;
        private readonly MultimediaNotificationClient deviceNotificationClient;
        private readonly MMDeviceEnumerator mmDeviceEnumerator;

        private readonly ReadOnlyObservableCollection<MicrophoneLineData> microphones;

        /// <summary>
        /// Re-enumerates the active capture endpoints on every call and returns the first whose ID
        /// matches, or null if none does, for example after the device was unplugged.
        /// </summary>
        public MMDevice GetMixerControl(string deviceId)
        {
            return EnumerateMicrophoneDevices().FirstOrDefault(x => x.ID == deviceId);
        }

        public ReadOnlyObservableCollection<MicrophoneLineData> Microphones => microphones;

        private IEnumerable<MicrophoneLineData> EnumerateExistingDevices()
        {
            yield return MicrophoneLineData.All;
            foreach (var device in EnumerateMicrophoneDevices())
            {
                yield return new MicrophoneLineData(device.ID, device.FriendlyName);
            }
        }

        private IEnumerable<MMDevice> EnumerateMicrophoneDevices()
        {
            return mmDeviceEnumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
        }

        private void RegisterDeviceNotificationClient()
        {
            Log.Debug($"Registering DeviceNotificationClient to MMDeviceEnumerator {mmDeviceEnumerator}");
            // The registration returns a status code; anything other than zero is treated as
            // failure and surfaces as an ApplicationException carrying that code.
            var result = mmDeviceEnumerator.RegisterEndpointNotificationCallback(deviceNotificationClient);
            if (result != 0)
            {
                throw new ApplicationException($"Failed to register DeviceNofitificationClient to MMDeviceEnumerator {mmDeviceEnumerator}, code: {result}");
            }
            Log.Debug($"DeviceNotificationClient registered to MMDeviceEnumerator {mmDeviceEnumerator}");
        }

        /// <summary>
        /// The Unit argument is ignored, so this fits as a selector over a Unit-valued trigger
        /// stream; the listing it returns queries the enumerator only when enumerated.
        /// </summary>
        private IEnumerable<MicrophoneLineData> RefreshDevices(Unit _)
        {
            return EnumerateExistingDevices();
        }

        private void UpdateListSource(IEnumerable<MicrophoneLineData> devices)
        {
            Log.Debug($"Checking audio device changes, current:\n{microphoneDevices.Items.DumpToTable()}\n\nNew:\n{devices.DumpToTable()}");
            // Except compares by MicrophoneLineData equality and drops duplicates; e.g. current
            // [All, A] and new [All, B] adds B here and removes A below, leaving All untouched.
            var newDevices = devices.Except(microphoneDevices.Items).ToArray();
            if (newDevices.Any())
            {
                Log.Debug($"Adding devices: {newDevices.DumpToTextRaw()}");
                microphoneDevices.AddRange(newDevices);
            }

            var devicesToRemove = microphoneDevices.Items.Except(devices).ToArray();
            if (devicesToRemove.Any())
            {
                Log.Debug($"Removing devices: {devicesToRemove.DumpToTextRaw()}");
                microphoneDevices.RemoveMany(devicesToRemove);
            }
        }
    }
}
