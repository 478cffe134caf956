using System;
using System.IO;

namespace TordaLor.IO;

/// <summary>
/// File-system path kept in the separators of the running OS; compares case-insensitively.
/// </summary>
public sealed record OSPath
{
    public static readonly OSPath Empty = new(string.Empty);

    /// <summary>
    /// The parameter is named as the property, so a path written as JSON ({"FullName": …}) reads back.
    /// </summary>
    public OSPath(string fullName)
    {
        FullName = (fullName ?? string.Empty).Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
    }

    public string FullName { get; }

    public string Name => Path.GetFileName(FullName.TrimEnd(Path.DirectorySeparatorChar));

    public string Extension => Path.GetExtension(FullName);

    public bool IsEmpty => string.IsNullOrEmpty(FullName);

    public bool Equals(OSPath other) => other is not null && string.Equals(FullName, other.FullName, StringComparison.OrdinalIgnoreCase);

    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(FullName);

    public override string ToString() => FullName;

    public static implicit operator string(OSPath path) => path?.FullName;
}
