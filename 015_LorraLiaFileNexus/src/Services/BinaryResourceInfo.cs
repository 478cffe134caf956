/*
 * Pairs a binary resource reference with a property path; both must be set at initialization.
 */
using TordaLor.Modularity;

namespace LorraLia.FileNexus.Services;

public readonly record struct BinaryResourceInfo
{
    public required BinaryResourceRef Resource { get; init; }
    
    public required string PropertyPath { get; init; }
}
