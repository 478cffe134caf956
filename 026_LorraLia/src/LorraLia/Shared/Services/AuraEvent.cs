/*
 * Carries one immutable log event: text, optional error and suffix, HTML flag, sender, time,
 * level, category, duration and a weakly held context. Values come through init accessors, and the
 * required Text replaces any constructor text. Equality and hashing use eight fields and leave out
 * the context and Duration.
 */
using System;
using LorraLia.Shared.Model;
using TordaLor.Logging;

namespace LorraLia.Shared.Services;

public readonly struct AuraEvent(string initialText = null) : IEquatable<AuraEvent>
{
    private readonly string text = initialText;
    private readonly Exception error;
    private readonly string suffix;
    private readonly bool isHtml;
    private readonly string senderInfo;
    /// <summary>
    /// Field initializers run only through the constructor, so default(AuraEvent) holds a default
    /// timestamp, level and category and a null text.
    /// </summary>
    private readonly DateTimeOffset timestamp = DateTimeOffset.Now;
    private readonly FluentLogLevel loglevel = FluentLogLevel.Info;
    
    private readonly AuraEventCategory category = AuraEventCategory.None;
    /// <summary>
    /// Held weakly, so a stored event does not by itself keep the context alive.
    /// </summary>
    private readonly WeakReference<IEyeContext> contextRef;

    public required string Text
    {
        get => text;
        init => text = value;
    }
    
    public Exception Error
    {
        get => error;
        init => error = value;
    }
    
    public string Suffix
    {
        get => suffix;
        init => suffix = value;
    }
    
    public bool IsHtml
    {
        get => isHtml;
        init => isHtml = value;
    }

    public string SenderInfo
    {
        get => senderInfo;
        init => senderInfo = value;
    }
    
    public DateTimeOffset Timestamp
    {
        get => timestamp;
        init => timestamp = value;
    }
    
    public FluentLogLevel Loglevel
    {
        get => loglevel;
        init => loglevel = value;
    }
    
    public AuraEventCategory Category
    {
        get => category;
        init => category = value;
    }

    public IEyeContext Context
    {
        // Yields null when no context was given or the referenced context has been collected.
        get => contextRef != null && contextRef.TryGetTarget(out var context) ? context : default;
        // Wraps even a null value in a new WeakReference; setting ContextRef in the same
        // initializer keeps whichever of the two is written later.
        init => contextRef = new WeakReference<IEyeContext>(value);
    }

    /// <summary>
    /// How long the reported activity took, when the sender measures it.
    /// </summary>
    public TimeSpan Duration { get; init; }

    public WeakReference<IEyeContext> ContextRef
    {
        get => contextRef;
        init => contextRef = value;
    }

    /// <summary>
    /// Formats through an anonymous type, so the output reads like { text = ..., error = ... } and
    /// leaves out context and Duration.
    /// </summary>
    public override string ToString()
    {
        return new
        {
            text,
            error,
            suffix,
            isHtml,
            senderInfo,
            timestamp,
            loglevel,
            category,
        }.ToString();
    }

    public static bool operator !=(AuraEvent left, AuraEvent right)
    {
        return !(left == right);
    }

    public static bool operator ==(AuraEvent left, AuraEvent right)
    {
        return left.Equals(right);
    }

    /// <summary>
    /// Folds eight fields by multiplying by 397 and XOR-ing, wrapping on overflow; null references
    /// contribute 0.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = text?.GetHashCode() ?? 0;
            hashCode = (hashCode * 397) ^ (error?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ (suffix?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ isHtml.GetHashCode();
            hashCode = (hashCode * 397) ^ (senderInfo?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ timestamp.GetHashCode();
            hashCode = (hashCode * 397) ^ loglevel.GetHashCode();
            hashCode = (hashCode * 397) ^ category.GetHashCode();
            return hashCode;
        }
    }

    public override bool Equals(object obj)
    {
        return obj is AuraEvent other && Equals(other);
    }

    public bool Equals(AuraEvent other)
    {
        // Strings compare ordinally and the error by Object.Equals; DateTimeOffset equality
        // matches equal instants even when their offsets differ.
        return string.Equals(text, other.text, StringComparison.Ordinal) && Equals(error, other.error) && string.Equals(suffix, other.suffix, StringComparison.Ordinal) && isHtml == other.isHtml && string.Equals(senderInfo, other.senderInfo, StringComparison.Ordinal) && timestamp == other.timestamp && loglevel == other.loglevel && category == other.category;
    }
}
