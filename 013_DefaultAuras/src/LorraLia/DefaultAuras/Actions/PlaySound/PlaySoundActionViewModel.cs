using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using NAudio.Wave;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Actions.PlaySound;

/// <summary>
/// Step that plays the WAV data of NotificationRef at Volume. Unless PlayInBackground is on, the
/// step lasts until playback ends; cancelling it stops the sound.
/// </summary>
internal sealed class PlaySoundActionViewModel : AuraActionBase<PlaySoundActionProperties>, IPlaySoundAction
{
    private static readonly IFluentLog Log = typeof(PlaySoundActionViewModel).PrepareLogger();

    private BinaryResourceRef notificationRef;
    private bool playInBackground;
    private float volume = 1;

    [AuraProperty]
    public BinaryResourceRef NotificationRef
    {
        get => notificationRef;
        set => RaiseAndSetIfChanged(ref notificationRef, value);
    }

    [AuraProperty]
    public bool PlayInBackground
    {
        get => playInBackground;
        set => RaiseAndSetIfChanged(ref playInBackground, value);
    }

    [AuraProperty]
    public float Volume
    {
        get => volume;
        set => RaiseAndSetIfChanged(ref volume, value);
    }

    protected override void VisitLoad(PlaySoundActionProperties properties)
    {
        base.VisitLoad(properties);
        NotificationRef = properties.Notification;
        PlayInBackground = properties.PlayInBackground;
        Volume = properties.Volume;
    }

    protected override void VisitSave(PlaySoundActionProperties properties)
    {
        base.VisitSave(properties);
        properties.Notification = notificationRef;
        properties.PlayInBackground = playInBackground;
        properties.Volume = volume;
    }

    protected override async Task ExecuteInternal(CancellationToken cancellationToken)
    {
        var data = notificationRef?.Value;
        if (data == null || data.Length == 0)
        {
            Log.Warn($"[PlaySound] Notification is not set or not loaded: {notificationRef?.Id}");
            return;
        }

        await Play(data, volume, playInBackground, cancellationToken);
    }

    /// <summary>
    /// Plays the WAV data at the volume through the default output device (winmm); unless playInBackground is on,
    /// the task lasts until playback ends, and cancelling it stops the sound. The PlaySound scripting API plays
    /// through it too.
    /// </summary>
    internal static async Task Play(byte[] data, float volume, bool playInBackground, CancellationToken cancellationToken)
    {
        var reader = new WaveFileReader(new MemoryStream(data));
        var output = new WaveOutEvent();
        var completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        output.PlaybackStopped += (_, args) =>
        {
            if (args.Exception != null)
            {
                completion.TrySetException(args.Exception);
            }
            else
            {
                completion.TrySetResult();
            }
        };
        _ = completion.Task.ContinueWith(_ =>
        {
            output.Dispose();
            reader.Dispose();
        }, TaskScheduler.Default);

        output.Init(reader);
        output.Volume = volume;
        output.Play();
        if (playInBackground)
        {
            return;
        }

        await using (cancellationToken.Register(() => output.Stop()))
        {
            await completion.Task;
        }

        cancellationToken.ThrowIfCancellationRequested();
    }

    public override string ToString()
    {
        return $"{base.ToString()}, Notification: {notificationRef?.Name}";
    }
}
