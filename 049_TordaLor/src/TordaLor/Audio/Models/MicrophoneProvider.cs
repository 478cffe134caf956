/*
 * Enumerates the active audio capture endpoints through an NAudio device enumerator and returns
 * the one whose ID matches, disposing every other device it enumerated. Microphone line data is
 * produced by a refresh method that takes a Unit signal and returns an enumeration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.Models
{
    internal sealed partial class MicrophoneProvider : DisposableReactiveObject, IMicrophoneProvider
    {
        private static readonly IFluentLog Log = typeof(MicrophoneProvider).PrepareLogger();
        private static readonly TimeSpan Throttling;
        private static readonly TimeSpan RefreshDelay;

        /// <summary>
        /// Registered with Anchors via AddTo, so the list is tied to this object's disposal.
        /// </summary>
        private readonly SourceListEx<MicrophoneLineData> lines = new SourceListEx<MicrophoneLineData>().AddTo(Anchors);
        private readonly MultimediaNotificationClient notificationClient;
        private readonly MMDeviceEnumerator deviceEnumerator;

        /// <summary>
        /// Returns null when no ID matches. Disposal failures are logged as warnings, not thrown,
        /// and the caller owns the returned device.
        /// </summary>
        public MMDevice GetMixerControl(string deviceId)
        {
            var devices = GetEndpoints();
            var result = devices.FirstOrDefault(x => x.ID == deviceId);
            // Excluding the match keeps it undisposed. With three endpoints and one match, the
            // other two are disposed; with no match, all three are.
            devices.Except(result == null ? Array.Empty<MMDevice>() : new[] { result })
                .DisposeAll(
                    (device, ex) =>
                    {
                        Log.Warn($"Failed to cleanup MMDevice {new DeviceFriendlyName<MMDevice, string>(device, device.FriendlyName)}", ex);
                    });
            return result;
        }

        public ReadOnlyObservableCollection<MicrophoneLineData> Microphones { get; }

        private MMDevice[] GetEndpoints()
        {
            // ToArray materialises the endpoints once, so the same instances are searched and
            // later disposed.
            return deviceEnumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).ToArray();
        }

        private IEnumerable<MicrophoneLineData> RefreshMicrophones(Unit unit)
        {
            return EnumerateMicrophones();
        }
    }
}
