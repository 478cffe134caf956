/*
 * Versioned config record for a stored model: its file name, the compressed bytes, SHA1 strings
 * for the compressed and raw data, and a settable version number.
 */
using System;
using TordaLor.Modularity;

namespace LorraLia.OpenCVAuras.Triggers.MLSearch
{
    public sealed record MLCompressedModelData
        : IPoeEyeConfigVersioned,
            IPoeEyeConfig,
            IHasVersion,
            IEquatable<MLCompressedModelData>
    {
        public string FileName { get; init; }

        /// <summary>
        /// The attribute marks the byte array to be left out of comparisons, so the name and SHA1
        /// strings are what get compared.
        /// </summary>
        [ComparisonIgnore]
        public byte[] CompressedData { get; init; }

        public string CompressedDataSHA1 { get; init; }
        public string DataSHA1 { get; init; }
        public int Version { get; set; }
    }
}
