/*
 * Read-only value naming a microphone line by id with a display name. Equality and hashing use
 * only the id, compared case-sensitively, so two values with the same id but different names are
 * equal.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace TordaLor.Audio.Models;

[PublicAPI]
public readonly struct MicrophoneLineData
{
    public MicrophoneLineData(string lineId, string name)
    {
        LineId = lineId;
        Name = name;
    }

    /// <summary>
    /// Shared entry whose id and name are both "All".
    /// </summary>
    public static readonly MicrophoneLineData All = new("All", "All");

    public string LineId { get; }

    public string Name { get; }

    /// <summary>
    /// True for a default struct, whose id is null; kept out of JSON output.
    /// </summary>
    [JsonIgnore] public bool IsEmpty => string.IsNullOrEmpty(LineId);

    public bool Equals(MicrophoneLineData other)
    {
        return string.Equals(LineId, other.LineId);
    }

    public override bool Equals(object obj)
    {
        return obj is MicrophoneLineData other && Equals(other);
    }

    public override int GetHashCode()
    {
        return LineId == null ? 0 : LineId.GetHashCode();
    }
}
