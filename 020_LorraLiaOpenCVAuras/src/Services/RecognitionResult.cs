/*
 * Holds the output of text recognition as immutable values: the full text, debug data, and
 * per-segment text with a score and bounding rectangle. Record structs compare member by member.
 */
using System;
using System.Collections.Immutable;
using System.Drawing;

namespace LorraLia.OpenCVAuras.Services;

public readonly record struct RecognitionResult : IEquatable<RecognitionResult>
{
    public string Text { get; init; }

    public string DebugData { get; init; }

    /// <summary>
    /// When never set, this is the default `ImmutableArray`, whose `IsDefault` is true; enumerating
    /// it throws.
    /// </summary>
    public ImmutableArray<RecognizedTextSegment> Characters { get; init; }
}

public readonly record struct RecognizedTextSegment : IEquatable<RecognizedTextSegment>
{
    public string Text { get; init; }

    public float Score { get; init; }

    public Rectangle Region { get; init; }
}
