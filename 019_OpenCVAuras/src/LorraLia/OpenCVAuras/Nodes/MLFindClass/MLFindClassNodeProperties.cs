/*
 * Plain settings data with no logic. A sealed record derived from CaptureNodeProperties holds an
 * array of per-class filter records and two strategy choices. Each filter pairs a class name and a
 * Percentage with three ValueRange bounds.
 */
using System;
using Newtonsoft.Json;
using TordaLor;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.OpenCVAuras.Nodes.MLFindClass
{
    public readonly record struct MLFindClassFilter
    {
        public string ClassName { get; init; }
        
        public Percentage ConfidenceThreshold { get; init; }

        public ValueRange<float> AreaThreshold { get; init; }

        public ValueRange<float> WidthThreshold { get; init; }

        public ValueRange<float> HeightThreshold { get; init; }
    }

    /// <summary>
    /// Immutable min/max pair. UseUpperBound is a separate flag, and nothing in this record checks
    /// Min against Max.
    /// </summary>
    public readonly record struct ValueRange<T>
        where T : struct
    {
        public T Min { get; init; }
        
        public T Max { get; init; }
        
        public bool UseUpperBound { get; init; }
    }

    public sealed record MLFindClassNodeProperties : CaptureNodeProperties
    {
        /// <summary>
        /// May be null or empty. Record equality compares this array by reference, not by its
        /// elements.
        /// </summary>
        public MLFindClassFilter[] ClassFilters { get; set; }

        public MLFindClassStrategy Strategy { get; set; }
        
        public MLFindClosestPointStrategy ClosestPointStrategy { get; set; }

        public override int Version { get; set; }
    }
}
