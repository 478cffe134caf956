/*
 * Keeps a keyed cache of audio output devices, shows it as a read-only collection and tracks the
 * selected device. A refresh rebuilds the device set from the default device plus the audio
 * player's devices, then brings the cache in line with it. Device-change notifications are
 * registered through the multimedia enumerator.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DynamicData;
using JetBrains.Annotations;
using NAudio.CoreAudioApi;
using TordaLor.Audio.Models;
using TordaLor.Audio.Services;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Audio.ViewModels;

internal sealed class WaveOutDeviceSelectorViewModel : DisposableReactiveObject, IWaveOutDeviceSelectorViewModel
{
    private static readonly IFluentLog Log = typeof(WaveOutDeviceSelectorViewModel).PrepareLogger();
    private static readonly TimeSpan EnumerateDevicesInterval;
    private static readonly TimeSpan RefreshDevicesDelay;
    private readonly IAudioPlayer audioPlayer;
    private readonly ISourceCache<WaveOutDevice, string> devices;
    private readonly MultimediaNotificationClient multimediaNotificationClient;
    private readonly MMDeviceEnumerator mmDeviceEnumerator;
    private WaveOutDevice selectedDevice;
    private readonly ReadOnlyObservableCollection<WaveOutDevice> readOnlyDevices;

    public WaveOutDevice SelectedItem
    {
        get => selectedDevice;
        set
        {
            // Skips the change notification when the new value equals the current one.
            if (Equals(selectedDevice, value))
            {
                return;
            }
            selectedDevice = value;
            RaisePropertyChanged(nameof(SelectedItem));
        }
    }

    public ReadOnlyObservableCollection<WaveOutDevice> Devices => readOnlyDevices;

    private void RefreshDevicesList()
    {
        // The default device is placed first. The third delegate handles a duplicate id: it logs a
        // warning and returns the entry to keep.
        var allDevices = new[] { WaveOutDevice.DefaultDevice }
            .Concat(audioPlayer.GetDevices())
            .ToDictionary(x => x.Id, x => x, x =>
            {
                Log.Warn($"Device with this id already exist {x.Item1} {x.Item2} {x.Item3}");
                return x.Item2;
            });
        
        {
            // Devices that are no longer reported are removed by key before the diff is applied.
            var removedDevices = devices.Items.Where(x => !allDevices.ContainsKey(x.Id)).ToArray();
            if (removedDevices.Any())
            {
                devices.RemoveKeys(removedDevices.Select(x => x.Id));
            }
        }

        // Adds new devices and updates changed ones to match the rebuilt set.
        devices.EditDiff(allDevices.Values);
    }

    private void EnsureNotificationClientRegistered()
    {
        Log.Debug(() => $"Registering new audio device notification, current handler: {mmDeviceEnumerator} this: 0x{GetHashCode():X8}");
        // A non-zero return code means registration failed, and this becomes an
        // ApplicationException.
        var loadingResult = mmDeviceEnumerator.RegisterEndpointNotificationCallback(multimediaNotificationClient);
        if (loadingResult != 0)
        {
            throw new ApplicationException($"Failed to initialize NotificationClient {mmDeviceEnumerator}, error code: {loadingResult}");
        }
        Log.Debug(() => $"New audio device notification registered, current handler: {mmDeviceEnumerator} this: 0x{GetHashCode():X8}");
    }

    private void ResetToDefaultDevice(WaveOutDevice device)
    {
        // Selects the default entry, which raises a change only if it differs from the current
        // selection.
        SelectedItem = WaveOutDevice.DefaultDevice;
    }
}
