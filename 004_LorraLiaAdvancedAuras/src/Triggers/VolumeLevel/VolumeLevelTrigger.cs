using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using NAudio.CoreAudioApi;
using TordaLor.Audio.Models;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.AdvancedAuras.Triggers.VolumeLevel;

/// <summary>
/// Trigger that is active while the peak level of its audio source reaches MinTargetLevel: the output device
/// DeviceId names (the default output device when it names none), or, for AudioSourceType.Process, the audio
/// session of the process that owns the window TargetWindow matches. The level is read every PollPeriod through
/// the Windows audio endpoints (Windows only).
/// </summary>
public sealed class VolumeLevelTrigger : LegacyAuraTriggerBase<VolumeLevelTriggerProperties>, IVolumeLevelTrigger
{
    private static readonly TimeSpan PollPeriod = TimeSpan.FromMilliseconds(100);

    private readonly IWindowSelector windowSelector;

    public VolumeLevelTrigger(IWindowSelector windowSelector, [Dependency(WellKnownSchedulers.Background)] IScheduler scheduler)
    {
        this.windowSelector = windowSelector.AddTo(Anchors);

        Observable.Timer(TimeSpan.Zero, PollPeriod, scheduler)
            .Select(_ => ReadLevel())
            .SubscribeSafe(level =>
            {
                CurrentLevel = level;
                OnTrigger(level >= MinTargetLevel);
            }, Log.HandleUiException)
            .AddTo(Anchors);
    }

    [AuraProperty]
    public MMDeviceId DeviceId { get; set; }

    [AuraProperty]
    public WindowMatchExpression TargetWindow
    {
        get => windowSelector.TargetWindow;
        set => windowSelector.TargetWindow = value;
    }

    [AuraProperty]
    public AudioSourceType AudioSourceType { get; set; }

    [AuraProperty]
    public float MinTargetLevel { get; set; }

    public float CurrentLevel { get; private set; }

    protected override void VisitLoad(VolumeLevelTriggerProperties source)
    {
        base.VisitLoad(source);
        DeviceId = source.DeviceId;
        TargetWindow = source.TargetWindow;
        AudioSourceType = source.AudioSourceType;
        MinTargetLevel = source.MinTargetLevel;
    }

    protected override void VisitSave(VolumeLevelTriggerProperties target)
    {
        base.VisitSave(target);
        target.DeviceId = DeviceId;
        target.TargetWindow = TargetWindow;
        target.AudioSourceType = AudioSourceType;
        target.MinTargetLevel = MinTargetLevel;
    }

    private float ReadLevel()
    {
        using var enumerator = new MMDeviceEnumerator();
        using var device = string.IsNullOrEmpty(DeviceId.Id)
            ? enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia)
            : enumerator.GetDevice(DeviceId.Id);
        if (AudioSourceType == AudioSourceType.DeviceId)
        {
            return device.AudioMeterInformation.MasterPeakValue;
        }

        var window = windowSelector.ActiveWindow;
        if (window == null)
        {
            return 0;
        }

        var sessions = device.AudioSessionManager.Sessions;
        return Enumerable.Range(0, sessions.Count)
            .Select(x => sessions[x])
            .Where(x => x.GetProcessID == window.ProcessId)
            .Select(x => x.AudioMeterInformation.MasterPeakValue)
            .DefaultIfEmpty(0)
            .Max();
    }
}
