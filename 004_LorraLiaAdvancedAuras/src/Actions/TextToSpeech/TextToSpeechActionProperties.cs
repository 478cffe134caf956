/*
 * Settings record for a text-to-speech aura action: the voice to use and the text to speak,
 * printed before the base description.
 */
using System;
using LorraLia.Shared.Actions;

namespace LorraLia.AdvancedAuras.Actions.TextToSpeech;

public sealed record TextToSpeechActionProperties : AuraActionPropertiesBase, IEquatable<TextToSpeechActionProperties>
{
    public string VoiceId { get; set; }
    public string Text { get; set; }
    
    public override int Version { get; set; }

    public override string ToString()
    {
        return $"VoiceId: {VoiceId}, Text: {Text}, {base.ToString()}";
    }
}
