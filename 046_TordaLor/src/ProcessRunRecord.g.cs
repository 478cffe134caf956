using System;
using System.Collections.Generic;

/// <summary>
/// Represents a tuple with four components.
/// </summary>
/// <typeparam name="TExitCode">The type of the first component.</typeparam>
/// <typeparam name="TExitTime">The type of the second component.</typeparam>
/// <typeparam name="TRunTime">The type of the third component.</typeparam>
/// <typeparam name="TStartTime">The type of the fourth component.</typeparam>
/// <remarks>This instance is immutable. Even if the value of a property is itself a reference type, that value cannot be changed.</remarks>
internal sealed class ProcessRunRecord<TExitCode, TExitTime, TRunTime, TStartTime>
{
    /// <summary>
    /// Gets the first component of this tuple value.
    /// </summary>
    /// <value>The first component of this tuple value.</value>
    public TExitCode ExitCode { get; }

    /// <summary>
    /// Gets the second component of this tuple value.
    /// </summary>
    /// <value>The second component of this tuple value.</value>
    public TExitTime ExitTime { get; }

    /// <summary>
    /// Gets the third component of this tuple value.
    /// </summary>
    /// <value>The third component of this tuple value.</value>
    public TRunTime RunTime { get; }

    /// <summary>
    /// Gets the fourth component of this tuple value.
    /// </summary>
    /// <value>The fourth component of this tuple value.</value>
    public TStartTime StartTime { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProcessRunRecord{TExitCode, TExitTime, TRunTime, TStartTime}" /> class.
    /// </summary>
    /// <param name="exitCode">The first component of this tuple.</param>
    /// <param name="exitTime">The second component of this tuple.</param>
    /// <param name="runTime">The third component of this tuple.</param>
    /// <param name="startTime">The fourth component of this tuple.</param>
    public ProcessRunRecord(TExitCode exitCode, TExitTime exitTime, TRunTime runTime, TStartTime startTime)
    {
        this.ExitCode = exitCode;
        this.ExitTime = exitTime;
        this.RunTime = runTime;
        this.StartTime = startTime;
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns><see langword="true" /> if the values of the corresponding elements of this tuple are the same as those of <paramref name="obj" />; otherwise, <see langword="false" />.</returns>
    public override bool Equals(object obj)
        => ReferenceEquals(this, obj)
           || obj is ProcessRunRecord<TExitCode, TExitTime, TRunTime, TStartTime> other
           && EqualityComparer<TExitCode>.Default.Equals(this.ExitCode, other.ExitCode)
           && EqualityComparer<TExitTime>.Default.Equals(this.ExitTime, other.ExitTime)
           && EqualityComparer<TRunTime>.Default.Equals(this.RunTime, other.RunTime)
           && EqualityComparer<TStartTime>.Default.Equals(this.StartTime, other.StartTime);

    /// <summary>
    /// Returns a hash value for this tuple value.
    /// </summary>
    /// <returns>A hash value for this tuple value.</returns>
    public override int GetHashCode()
        => unchecked((((1907451761 * -1521134295 + EqualityComparer<TExitCode>.Default.GetHashCode(this.ExitCode)) * -1521134295
                       + EqualityComparer<TExitTime>.Default.GetHashCode(this.ExitTime)) * -1521134295
                      + EqualityComparer<TRunTime>.Default.GetHashCode(this.RunTime)) * -1521134295
                     + EqualityComparer<TStartTime>.Default.GetHashCode(this.StartTime));

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
        => string.Format((IFormatProvider)null, ResourceStrings.GetString(17631), new object[]
        {
            this.ExitCode?.ToString(),
            this.ExitTime?.ToString(),
            this.RunTime?.ToString(),
            this.StartTime?.ToString()
        });
}
