using System.Speech.Synthesis;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;

namespace LorraLia.AdvancedAuras.Actions.TextToSpeech;

/// <summary>
/// Speaks Text on the default output device with the installed voice VoiceId names (the system voice when it
/// names none); the run ends when the speech ends or is cancelled. Speech synthesis runs on Windows only.
/// </summary>
public sealed class TextToSpeechAction : AuraActionBase<TextToSpeechActionProperties>, ITextToSpeechAction
{
    public TextToSpeechAction()
    {
        SupportsCancellation = true;
    }

    [AuraProperty]
    public string Text { get; set; }

    [AuraProperty]
    public string VoiceId { get; set; }

    protected override void VisitLoad(TextToSpeechActionProperties source)
    {
        base.VisitLoad(source);
        Text = source.Text;
        VoiceId = source.VoiceId;
    }

    protected override void VisitSave(TextToSpeechActionProperties target)
    {
        base.VisitSave(target);
        target.Text = Text;
        target.VoiceId = VoiceId;
    }

    protected override async Task ExecuteInternal(CancellationToken cancellationToken)
    {
        using var synthesizer = new SpeechSynthesizer();
        if (!string.IsNullOrEmpty(VoiceId))
        {
            synthesizer.SelectVoice(VoiceId);
        }

        synthesizer.SetOutputToDefaultAudioDevice();
        var completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        synthesizer.SpeakCompleted += (_, args) =>
        {
            if (args.Cancelled)
            {
                completion.TrySetCanceled(cancellationToken);
            }
            else if (args.Error != null)
            {
                completion.TrySetException(args.Error);
            }
            else
            {
                completion.TrySetResult();
            }
        };
        await using var cancellation = cancellationToken.Register(() => synthesizer.SpeakAsyncCancelAll());
        synthesizer.SpeakAsync(Text ?? string.Empty);
        await completion.Task;
    }
}
