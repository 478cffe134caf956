using System;

namespace TordaLor.Modularity;

/// <summary>
/// Reference to a binary resource (image, model, ...) by its Uri; Value holds the content once it
/// is loaded and is null for a reference that is not materialized.
/// </summary>
public sealed partial record BinaryResourceRef
{
    public BinaryResourceRef()
    {
    }

    public BinaryResourceRef(Uri id, byte[] value = null)
    {
        Id = id;
        Value = value;
    }

    public Uri Id { get; init; }

    public byte[] Value { get; init; }
}
