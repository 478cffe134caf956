/*
 * Third version of the ML search trigger settings, which the current settings type inherits. It
 * matches version 2 except that the model is a resource reference, not embedded compressed data.
 */
using System;
using LorraLia.OpenCVAuras.ML;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using TordaLor.Modularity;

namespace LorraLia.OpenCVAuras.Triggers.MLSearch
{
    public record MLSearchTriggerPropertiesV3
        : WindowCaptureTriggerProperties,
            IEquatable<MLSearchTriggerPropertiesV3>
    {
        public string MLClassName { get; set; }
        public double SimilarityThreshold { get; set; }
        public double OverlapThreshold { get; set; }
        public MLExecutionProvider ExecutionProvider { get; set; }
        public MLMaskProcessingType MaskProcessingType { get; set; }
        /// <summary>
        /// Version 2 holds MLCompressedModelData here; this version points to the model as a binary
        /// resource.
        /// </summary>
        public BinaryResourceRef MLModelData { get; set; }
        public int InterOpNumThreads { get; set; }
        public int IntraOpNumThreads { get; set; }
        public override int Version { get; set; }
    }
}
