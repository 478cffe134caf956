/*
 * Uncompressed model data: a required file name and raw bytes, both fixed once the record is
 * built.
 */
using System;

namespace LorraLia.OpenCVAuras.Triggers.MLSearch
{
    public sealed record MLModelData : IEquatable<MLModelData>
    {
        public required string FileName { get; init; }
        public required byte[] Data { get; init; }
    }
}
