using System;
using System.Text.Json.Serialization;

// ReSharper disable once CheckNamespace
namespace BlazorMonacoEditor.Interop;

/// <summary>
/// Inline suggest options
/// </summary>
public sealed class InlineSuggestOptions : IEquatable<InlineSuggestOptions>
{
    /// <summary>
    /// Enable or disable the rendering of automatic inline completions.
    /// </summary>
    [JsonPropertyName("enabled")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? Enabled { get; set; }

    /// <summary>
    /// Defines which part of the widget is shown when multiple suggestions are available.
    /// Defaults to <see cref="InlineSuggestMode.Prefix"/>.
    /// </summary>
    [JsonPropertyName("mode")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string Mode { get; set; }

    /// <summary>
    /// Determines when the toolbar is shown.
    /// </summary>
    [JsonPropertyName("showToolbar")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string ShowToolbar { get; set; }

    /// <summary>
    /// Suppress inline completions when a suggestion widget is showing. Defaults to false.
    /// </summary>
    [JsonPropertyName("suppressSuggestions")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? SuppressSuggestions { get; set; }

    /// <summary>
    /// Keep the inline completion even if the editor loses focus. Defaults to false.
    /// </summary>
    [JsonPropertyName("keepOnBlur")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? KeepOnBlur { get; set; }

    /// <inheritdoc />
    public override string ToString()
    {
        return
            $"{nameof(Enabled)}: {Enabled}, {nameof(Mode)}: {Mode}, {nameof(ShowToolbar)}: {ShowToolbar}, {nameof(SuppressSuggestions)}: {SuppressSuggestions}, {nameof(KeepOnBlur)}: {KeepOnBlur}";
    }

    /// <inheritdoc />
    public static bool operator !=(InlineSuggestOptions left, InlineSuggestOptions right)
    {
        return !Equals(left, right);
    }

    /// <inheritdoc />
    public static bool operator ==(InlineSuggestOptions left, InlineSuggestOptions right)
    {
        return Equals(left, right);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = 17;
            // Nullable GetHashCode returns 0 when there is no value, and a null string adds 0.
            // With every member unset the result is 17 → 527 → 16337 → 506447 → 15699857 →
            // 486695567, which fits in an int without wrapping.
            hashCode = hashCode * 31 + Enabled.GetHashCode();
            hashCode = hashCode * 31 + (Mode?.GetHashCode() ?? 0);
            hashCode = hashCode * 31 + (ShowToolbar?.GetHashCode() ?? 0);
            hashCode = hashCode * 31 + SuppressSuggestions.GetHashCode();
            hashCode = hashCode * 31 + KeepOnBlur.GetHashCode();

            return hashCode;
        }
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj))
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((InlineSuggestOptions)obj);
    }

    /// <inheritdoc />
    public bool Equals(InlineSuggestOptions other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        // Lifted == on bool? counts two nulls as equal and treats null as unequal to false. String
        // == compares by ordinal value, so Mode and ShowToolbar are case-sensitive.
        return Enabled == other.Enabled
               && Mode == other.Mode
               && ShowToolbar == other.ShowToolbar
               && SuppressSuggestions == other.SuppressSuggestions
               && KeepOnBlur == other.KeepOnBlur;
    }

    public InlineSuggestOptions Clone()
    {
        // Every member is either a nullable bool or a string, so the copy shares no mutable state
        // with the original.
        return new InlineSuggestOptions
        {
            Enabled = Enabled,
            Mode = Mode,
            ShowToolbar = ShowToolbar,
            SuppressSuggestions = SuppressSuggestions,
            KeepOnBlur = KeepOnBlur
        };
    }
}
