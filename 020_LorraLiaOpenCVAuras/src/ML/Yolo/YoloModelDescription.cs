/*
 * Plain metadata describing a YOLO model: author, task type, version, input size, dimension count,
 * default confidence and overlap, output names and labels. Equality is value-based over every
 * property. The Outputs and Labels collections are compared element by element rather than by
 * reference, and the hash is built to agree with that comparison.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using LorraLia.OpenCVAuras.ML;
using SixLabors.ImageSharp;
using Size = System.Drawing.Size;

namespace LorraLia.OpenCVAuras.ML.Yolo
{
    public sealed record YoloModelDescription
    {
        public string? Author { get; set; }
        
        public string? Description { get; set; }
        
        public YoloModelType ModelType { get; set; }
        
        public int Version { get; set; }
        
        public Size Size { get; set; }
        
        public int Dimensions { get; set; }
        
        public float Confidence { get; set; }
        
        public float Overlap { get; set; }
        
        public string[]? Outputs { get; set; }
        
        public IList<YoloLabel>? Labels { get; set; }

        public override string ToString()
        {
            return $"Author: {Author}, Description: {Description}, {nameof(ModelType)}: {ModelType}, {nameof(Version)}: {Version}, {nameof(Size)}: {Size}, {nameof(Dimensions)}: {Dimensions}, {nameof(Confidence)}: {Confidence}, {nameof(Overlap)}: {Overlap}, {nameof(Outputs)}: {Outputs}, {nameof(Labels)}: {Labels}";
        }

        /// <summary>
        /// Declaring Equals on the record replaces the compiler-generated one. Two descriptions
        /// with different Outputs arrays holding the same names are therefore equal. Two null
        /// collections match, and a null never matches a non-null; Labels elements are compared
        /// with their own Equals.
        /// </summary>
        public bool Equals(YoloModelDescription? other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Author == other.Author
                && Description == other.Description
                && ModelType == other.ModelType
                && Version == other.Version
                && Size.Equals(other.Size)
                && Dimensions == other.Dimensions
                && Confidence.Equals(other.Confidence)
                && Overlap.Equals(other.Overlap)
                && (Outputs == null ? other.Outputs == null : other.Outputs != null && Outputs.SequenceEqual(other.Outputs))
                && (Labels == null ? other.Labels == null : other.Labels != null && Labels.SequenceEqual(other.Labels));
        }

        /// <summary>
        /// Only the lengths of Outputs and Labels enter the hash, so sequence-equal collections
        /// always hash alike. Two descriptions whose three-element Outputs differ share that term,
        /// which is allowed. Each step multiplies by 397 and XORs the next member. unchecked keeps
        /// overflow wrapping even if the project enables checked arithmetic.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Author != null ? Author.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (Description != null ? Description.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ ModelType.GetHashCode();
                hashCode = (hashCode * 397) ^ Version;
                hashCode = (hashCode * 397) ^ Size.GetHashCode();
                hashCode = (hashCode * 397) ^ Dimensions;
                hashCode = (hashCode * 397) ^ Confidence.GetHashCode();
                hashCode = (hashCode * 397) ^ Overlap.GetHashCode();
                hashCode = (hashCode * 397) ^ (Outputs != null ? Outputs.Length : 0);
                hashCode = (hashCode * 397) ^ (Labels != null ? Labels.Count : 0);
                return hashCode;
            }
        }
    }
}
