/*
 * Lists the active audio capture endpoints through an NAudio device enumerator and turns them into
 * MicrophoneLineData records. GetDevicesInternal and GetMixerControl each take a fresh array from
 * EnumerateAudioDevices and dispose every MMDevice they do not hand back. RegisterForUpdates
 * attaches the notification client to the enumerator and throws when registration fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Microsoft.VisualBasic;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using DynamicData;
using TordaLor.Factories;
using Unity;

namespace TordaLor.Audio.Models;

internal sealed class MicrophoneDeviceProvider : DisposableReactiveObject, IMicrophoneProvider
{
    private static readonly IFluentLog Log = typeof(MicrophoneDeviceProvider).PrepareLogger();
    private static readonly TimeSpan AmplitudeDetectionTime;
    private static readonly TimeSpan NotificationUpdateDebounceTime;
    
    private readonly SourceListEx<MicrophoneLineData> microphoneList = new();
    private readonly MultimediaNotificationClient notificationClient;
    private readonly MMDeviceEnumerator audioDeviceEnumerator;
    private readonly ReadOnlyObservableCollection<MicrophoneLineData> microphones;
    
    public MMDevice GetMixerControl(string deviceId)
    {
        var allDevices = EnumerateAudioDevices();
        var device = allDevices.FirstOrDefault(x => x.ID == deviceId);
        // Every enumerated device except the match is disposed, and all of them are when no ID
        // matches. The returned device stays open, so the caller owns it and must dispose it.
        allDevices.Except(device == null ? Array.Empty<MMDevice>() : new[] {device}).DisposeAll((otherDevice, ex) => Log.Warn($"Couldn't find a suitable device {new { otherDevice, otherDevice.FriendlyName }} and was disposed", ex));
        return device;
    }

    public ReadOnlyObservableCollection<MicrophoneLineData> Microphones => microphones;

    private IEnumerable<MicrophoneLineData> GetDevicesInternal()
    {
        var devices = EnumerateAudioDevices();
        try
        {
            foreach (var device in devices)
            {
                // Endpoints with a null or empty ID are skipped, so every record has a usable key.
                if (device.ID.IsNullOrEmpty())
                {
                    continue;
                }
                var microphoneData = new MicrophoneLineData(device.ID)
                {
                    FriendlyName = device.FriendlyName,
                    IconString = device.IconPath,
                    VolumeLevel = device.AudioMeterInformation.MasterPeakValue
                };
                yield return microphoneData;
            }
        }
        finally
        {
            // This runs when iteration ends or when the consumer disposes the enumerator early.
            // Each record keeps only values read before the devices are disposed.
            devices.DisposeAll((enumeratedDevice, ex) => Log.Warn($"Failed to dispose device {new { enumeratedDevice, enumeratedDevice.FriendlyName }}", ex));
        }
    }

    private MMDevice[] EnumerateAudioDevices()
    {
        // ToArray materialises the endpoints so the same array can be searched and then disposed.
        var devices = audioDeviceEnumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).ToArray();
        return devices;
    }

    private void RegisterForUpdates()
    {
        Log.Debug(() => $"Registering device {audioDeviceEnumerator} for notifications {notificationClient}");
        var result = audioDeviceEnumerator.RegisterEndpointNotificationCallback(notificationClient);
        unchecked
        {
            // Zero is S_OK. Any other value, including a positive success code, falls through to
            // the exception.
            if (result == 0) //S_OK
            {
                Log.Debug(() => $"Registered device {audioDeviceEnumerator} for notifications {notificationClient}");
                return;
            }

            var ex = new ApplicationException($"Couldn't register for notifications of a multimedia device {audioDeviceEnumerator}, error: {result}");
            throw ex;
        }
    }

    /// <summary>
    /// The Unit argument is ignored. Each call re-enumerates the devices lazily.
    /// </summary>
    private IEnumerable<MicrophoneLineData> GetDevicesOnUpdate(Unit unit)
    {
        return GetDevicesInternal();
    }
}
