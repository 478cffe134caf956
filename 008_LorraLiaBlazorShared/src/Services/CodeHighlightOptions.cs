/*
 * Carries immutable settings for code highlighting. They cover a copy button, inline highlighting,
 * auto-detection, character and block limits per batch, visibility gating, mutation-storm
 * suspension and retry timing, plus an optional language, file name and theme path.
 */
using System.Text.Json.Serialization;

namespace LorraLia.Blazor.Shared.Services;

public sealed record CodeHighlightOptions
{
    /// <summary>
    /// EnableCopyButton and EnableAutoDetect have no initializer, so like HighlightInlineCode they
    /// default to false.
    /// </summary>
    public bool EnableCopyButton { get; init; }
    public bool HighlightInlineCode { get; init; } = false;
    public int StabilizationDelayMs { get; init; } = 150;
    public bool SkipTrailingCodeBlock { get; init; } = true;
    public bool EnableAutoDetect { get; init; }
    public int AutoDetectMaxCharacters { get; init; } = 5_120;
    public int MaxBlockCharacters { get; init; } = 18_000;
    public int MaxInlineCharacters { get; init; } = 1_200;
    public int MaxBatchCharacters { get; init; } = 40_000;
    public int MaxBlocksPerBatch { get; init; } = 14;
    public bool RequireBlockVisibility { get; init; } = true;
    public int VisibilityMarginPx { get; init; } = 96;
    public int MutationStormWindowMs { get; init; } = 750;
    public int MutationStormThreshold { get; init; } = 90;
    public int MutationStormSuspendMs { get; init; } = 450;
    public int QueueRetryDelayMs { get; init; } = 200;
    /// <summary>
    /// Language, FileName and ThemePath stay null unless set.
    /// </summary>
    public string? Language { get; init; }
    public string? FileName { get; init; }
    public string? ThemePath { get; init; }
}
