/*
 * Settings data with no logic. A sealed record derived from CaptureNodeProperties holds detection
 * thresholds, a model resource reference, a class name, and execution and threading options. It
 * also has six drawing toggles split between on-screen and preview output.
 */
using LorraLia.OpenCVAuras.ML;
using Newtonsoft.Json;
using TordaLor;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.OpenCVAuras.Nodes.MLSearch
{
    public sealed record MLSearchNodeProperties : CaptureNodeProperties
    {
        /// <summary>
        /// Stored as a plain double with no range check here, unlike the Percentage in the class
        /// filter record.
        /// </summary>
        public double ConfidenceThreshold { get; set; }

        public double OverlapThreshold { get; set; }

        public BinaryResourceRef MLModelData { get; set; }

        public string MLClassName { get; set; }

        public MLExecutionProvider ExecutionProvider { get; set; }

        public MLMaskProcessingType MaskProcessingType { get; set; }

        /// <summary>
        /// Both thread counts are plain ints with no validation in this record.
        /// </summary>
        public int InterOpNumThreads { get; set; }

        public int IntraOpNumThreads { get; set; }
        
        public bool OnScreenDrawBoundingBoxes { get; set; }
        
        public bool OnScreenDrawLabels { get; set; }
        
        public bool OnScreenDrawMasks { get; set; }
        
        public bool PreviewDrawBoundingBoxes { get; set; }
        
        public bool PreviewDrawLabels { get; set; }
        
        public bool PreviewDrawMasks { get; set; }

        public override int Version { get; set; }
    }
}
