/*
 * Declares the abstract record that the settings of every window-capture trigger derive from. It
 * holds which window to match, what part of it to capture, the effect pipeline, frame-rate bounds
 * and capture flags. Because it is a record, two instances with equal property values compare
 * equal.
 */
namespace LorraLia.OpenCVAuras.Triggers.WindowCapture
{
    public abstract record WindowCaptureTriggerProperties : LorraLia.Shared.Triggers.AuraTriggerPropertiesBase, LorraLia.OpenCVAuras.Triggers.WindowCapture.IWindowCaptureTriggerProperties, LorraLia.Shared.Triggers.IAuraTriggerProperties, LorraLia.Shared.IAuraProperties, TordaLor.Modularity.IPoeEyeConfigVersioned, TordaLor.Modularity.IPoeEyeConfig, TordaLor.Modularity.IHasVersion, LorraLia.Shared.ICanSetId, LorraLia.Shared.IHasId, LorraLia.Shared.IHasTypedId<string>, System.IEquatable<LorraLia.OpenCVAuras.Triggers.WindowCapture.WindowCaptureTriggerProperties>
    {
        /// <summary>
        /// Obsolete in favour of TargetWindowRegion, and Browsable(false) hides it from property
        /// grids.
        /// </summary>
        [System.Obsolete(@"Replaced with TargetWindowRegion")]
        [System.ComponentModel.Browsable(false)]
        public SixLabors.ImageSharp.Rectangle WindowRegion { get; set; } = default!;
        public LorraLia.Shared.Services.WindowMatchExpression WindowMatchParams { get; set; } = default!;
        public LorraLia.Shared.Model.ComplexPositionProperties TargetWindowRegion { get; set; } = default!;
        public LorraLia.OpenCVAuras.Pipeline.ImageEffectsPipelineProperties ImageEffectsPipeline { get; set; } = default!;
        public bool EnablePreview { get; set; } = default!;
        public bool ForceRegionCapture { get; set; } = default!;
        /// <summary>
        /// Newtonsoft.Json reads and writes this value under the key TargetFramesPerSecond rather
        /// than the property name, so stored JSON with that key fills it.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute(@"TargetFramesPerSecond")]
        public double MaxFramesPerSecond { get; set; } = default!;
        public double MinFramesPerSecond { get; set; } = default!;
        public bool LowLatencyCapture { get; set; } = default!;
        public string CaptureSourceName { get; set; } = default!;
        public bool CaptureCursor { get; set; } = default!;
        public bool CaptureBorderless { get; set; } = default!;
    }
}
