/*
 * Defines two versions of the settings for a text-search trigger, both built on the shared
 * window-capture settings, plus the name used for the current version. TextSearchTriggerProperties
 * adds nothing and seals V2, so it has exactly V2's members. V2 replaces V1's Language with
 * EngineId and adds the character-data and text-segment flags. Both records override the inherited
 * Version.
 */
namespace LorraLia.OpenCVAuras.Triggers.TextSearch
{
    public sealed record TextSearchTriggerProperties : LorraLia.OpenCVAuras.Triggers.TextSearch.TextSearchTriggerPropertiesV2, System.IEquatable<LorraLia.OpenCVAuras.Triggers.TextSearch.TextSearchTriggerProperties>
    {
    }
    public record TextSearchTriggerPropertiesV2 : LorraLia.OpenCVAuras.Triggers.WindowCapture.WindowCaptureTriggerProperties, System.IEquatable<LorraLia.OpenCVAuras.Triggers.TextSearch.TextSearchTriggerPropertiesV2>
    {
        public string EngineId { get; set; } = default!;
        public string TargetText { get; set; } = default!;
        public bool IgnoreCase { get; set; } = default!;
        public bool IncludeCharacterData { get; set; } = default!;
        public TordaLor.Evaluators.TextEvaluatorType EvaluatorType { get; set; } = default!;
        public bool InvertImage { get; set; } = default!;
        public bool ThresholdImage { get; set; } = default!;
        public bool IncludeTextSegments { get; set; } = default!;
        /// <summary>
        /// Like every property here, it starts at its type's default, so ScaleFactor is 0 and the
        /// strings are null until they are set or deserialized.
        /// </summary>
        public double ScaleFactor { get; set; } = default!;
        public override int Version { get; set; } = default!;
    }
    public record TextSearchTriggerPropertiesV1 : LorraLia.OpenCVAuras.Triggers.WindowCapture.WindowCaptureTriggerProperties, System.IEquatable<LorraLia.OpenCVAuras.Triggers.TextSearch.TextSearchTriggerPropertiesV1>
    {
        public string Language { get; set; } = default!;
        public string TargetText { get; set; } = default!;
        public bool IgnoreCase { get; set; } = default!;
        public TordaLor.Evaluators.TextEvaluatorType EvaluatorType { get; set; } = default!;
        public bool InvertImage { get; set; } = default!;
        public bool ThresholdImage { get; set; } = default!;
        public double ScaleFactor { get; set; } = default!;
        public override int Version { get; set; } = default!;
    }
}
