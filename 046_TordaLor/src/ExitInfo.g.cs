using System;
using System.Collections.Generic;

/// <summary>
/// Represents a tuple with two components.
/// </summary>
/// <typeparam name="TExitTime">The type of the first component.</typeparam>
/// <typeparam name="TExitCode">The type of the second component.</typeparam>
/// <remarks>This instance is immutable. Even if the value of a property is itself a reference type, that value cannot be changed.</remarks>
internal sealed class ExitInfo<TExitTime, TExitCode>
{
    /// <summary>
    /// Gets the first component of this tuple value.
    /// </summary>
    /// <value>The first component of this tuple value.</value>
    public TExitTime ExitTime { get; }

    /// <summary>
    /// Gets the second component of this tuple value.
    /// </summary>
    /// <value>The second component of this tuple value.</value>
    public TExitCode ExitCode { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ExitInfo{TExitTime, TExitCode}" /> class.
    /// </summary>
    /// <param name="exitTime">The first component of this tuple.</param>
    /// <param name="exitCode">The second component of this tuple.</param>
    public ExitInfo(TExitTime exitTime, TExitCode exitCode)
    {
        this.ExitTime = exitTime;
        this.ExitCode = exitCode;
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns><see langword="true" /> if the values of the corresponding elements of this tuple are the same as those of <paramref name="obj" />; otherwise, <see langword="false" />.</returns>
    public override bool Equals(object obj)
        => ReferenceEquals(this, obj)
           || obj is ExitInfo<TExitTime, TExitCode> other
           && EqualityComparer<TExitTime>.Default.Equals(this.ExitTime, other.ExitTime)
           && EqualityComparer<TExitCode>.Default.Equals(this.ExitCode, other.ExitCode);

    /// <summary>
    /// Returns a hash value for this tuple value.
    /// </summary>
    /// <returns>A hash value for this tuple value.</returns>
    public override int GetHashCode()
        => unchecked((-641175562 * -1521134295 + EqualityComparer<TExitTime>.Default.GetHashCode(this.ExitTime)) * -1521134295
                     + EqualityComparer<TExitCode>.Default.GetHashCode(this.ExitCode));

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
        => string.Format((IFormatProvider)null, StringDecoder.GetString(17156), new object[]
        {
            this.ExitTime?.ToString(),
            this.ExitCode?.ToString()
        });
}
