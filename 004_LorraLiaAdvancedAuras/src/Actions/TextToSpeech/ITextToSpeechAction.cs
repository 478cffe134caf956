/*
 * Aura action contract whose only setting is a Text string.
 */
using LorraLia.Shared.Actions;

namespace LorraLia.AdvancedAuras.Actions.TextToSpeech;

public interface ITextToSpeechAction : IAuraAction
{
    string Text { get; set; }
}
