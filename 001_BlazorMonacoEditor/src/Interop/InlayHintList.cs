using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BlazorMonacoEditor.Interop;

/// <summary>
/// A list of <see cref="InlayHint"/> instances, as well as metadata about them.
/// </summary>
public sealed class InlayHintList : IEquatable<InlayHintList>
{
    /// <summary>
    /// An instance of <see cref="InlayHintList"/> with no values.
    /// </summary>
    public static readonly InlayHintList Empty = new();

    /// <summary>
    /// The list of <see cref="InlayHint"/> instances.
    /// </summary>
    [JsonPropertyName("hints")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public IReadOnlyList<InlayHint> Hints { get; init; }

    /// <inheritdoc />
    public override string ToString()
    {
        return $"Hints: {Hints}";
    }

    /// <inheritdoc />
    public static bool operator !=(InlayHintList left, InlayHintList right)
    {
        return !Equals(left, right);
    }

    /// <inheritdoc />
    public static bool operator ==(InlayHintList left, InlayHintList right)
    {
        return Equals(left, right);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        unchecked
        {
            // Combines the hashes of the elements in order. XOR with 31
            // turns a null list into 31.
            var hash = 0;
            if (Hints != null)
            {
                hash = 17;
                foreach (var hint in Hints)
                {
                    hash = hash * 31 + (hint?.GetHashCode() ?? 0);
                }
            }

            return hash ^ 31;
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

        return Equals((InlayHintList)obj);
    }

    /// <inheritdoc />
    public bool Equals(InlayHintList other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if ((Hints == null) != (other.Hints == null))
        {
            return false;
        }

        // Counts are compared only when both lists are present.
        if (Hints != null && other.Hints != null && Hints.Count != other.Hints.Count)
        {
            return false;
        }

        // When Hints is null, the lifted comparison against a null count is false, so the loop
        // does not run.
        for (var i = 0; i < Hints?.Count; i++)
        {
            if (other.Hints != null)
            {
                if (!Hints[i].Equals(other.Hints[i]))
                {
                    return false;
                }
            }
        }

        return true;
    }

    public InlayHintList Clone()
    {
        // The copy shares the same Hints list object, and no hint in it is cloned.
        return new InlayHintList
        {
            Hints = Hints
        };
    }
}
