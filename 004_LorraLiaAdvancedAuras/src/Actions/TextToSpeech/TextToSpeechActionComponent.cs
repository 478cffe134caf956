using TordaLor.Blazor.Services;

namespace LorraLia.AdvancedAuras.Actions.TextToSpeech;

/// <summary>
/// Blazor view picked for a TextToSpeechAction data context via the BlazorView attribute.
/// </summary>
[BlazorView(DataContextType = typeof(TextToSpeechAction))]
public partial class TextToSpeechActionComponent : TordaLor.Blazor.BlazorReactiveComponent
{
}
