/*
 * Second version of the ML search trigger settings, adding detection options to window-capture
 * properties: class name, thresholds, execution provider, mask processing, thread counts and a
 * compressed model.
 */
using System;
using LorraLia.OpenCVAuras.ML;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;

namespace LorraLia.OpenCVAuras.Triggers.MLSearch
{
    public record MLSearchTriggerPropertiesV2
        : WindowCaptureTriggerProperties,
            IEquatable<MLSearchTriggerPropertiesV2>
    {
        public string MLClassName { get; set; }
        public double SimilarityThreshold { get; set; }
        public double OverlapThreshold { get; set; }
        public MLExecutionProvider ExecutionProvider { get; set; }
        public MLMaskProcessingType MaskProcessingType { get; set; }
        /// <summary>
        /// The compressed model bytes and hashes are carried inside these settings.
        /// </summary>
        public MLCompressedModelData MLModelData { get; set; }
        public int InterOpNumThreads { get; set; }
        public int IntraOpNumThreads { get; set; }
        public override int Version { get; set; }
    }
}
