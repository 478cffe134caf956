using System;
using System.Collections.Generic;

/// <summary>
/// Represents a tuple with six components.
/// </summary>
/// <typeparam name="TTotalChanges">The type of the first component.</typeparam>
/// <typeparam name="TCount">The type of the second component.</typeparam>
/// <typeparam name="TReplaced">The type of the third component.</typeparam>
/// <typeparam name="TAdds">The type of the fourth component.</typeparam>
/// <typeparam name="TRefreshes">The type of the fifth component.</typeparam>
/// <typeparam name="TRemoves">The type of the sixth component.</typeparam>
/// <remarks>This instance is immutable. Even if the value of a property is itself a reference type, that value cannot be changed.</remarks>
internal sealed class ChangeSummary<TTotalChanges, TCount, TReplaced, TAdds, TRefreshes, TRemoves>
{
    /// <summary>
    /// Gets the first component of this tuple value.
    /// </summary>
    /// <value>The first component of this tuple value.</value>
    public TTotalChanges TotalChanges { get; }

    /// <summary>
    /// Gets the second component of this tuple value.
    /// </summary>
    /// <value>The second component of this tuple value.</value>
    public TCount Count { get; }

    /// <summary>
    /// Gets the third component of this tuple value.
    /// </summary>
    /// <value>The third component of this tuple value.</value>
    public TReplaced Replaced { get; }

    /// <summary>
    /// Gets the fourth component of this tuple value.
    /// </summary>
    /// <value>The fourth component of this tuple value.</value>
    public TAdds Adds { get; }

    /// <summary>
    /// Gets the fifth component of this tuple value.
    /// </summary>
    /// <value>The fifth component of this tuple value.</value>
    public TRefreshes Refreshes { get; }

    /// <summary>
    /// Gets the sixth component of this tuple value.
    /// </summary>
    /// <value>The sixth component of this tuple value.</value>
    public TRemoves Removes { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ChangeSummary{TTotalChanges, TCount, TReplaced, TAdds, TRefreshes, TRemoves}" /> class.
    /// </summary>
    /// <param name="totalChanges">The first component of this tuple.</param>
    /// <param name="count">The second component of this tuple.</param>
    /// <param name="replaced">The third component of this tuple.</param>
    /// <param name="adds">The fourth component of this tuple.</param>
    /// <param name="refreshes">The fifth component of this tuple.</param>
    /// <param name="removes">The sixth component of this tuple.</param>
    public ChangeSummary(TTotalChanges totalChanges, TCount count, TReplaced replaced, TAdds adds, TRefreshes refreshes, TRemoves removes)
    {
        this.TotalChanges = totalChanges;
        this.Count = count;
        this.Replaced = replaced;
        this.Adds = adds;
        this.Refreshes = refreshes;
        this.Removes = removes;
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns><see langword="true" /> if the values of the corresponding elements of this tuple are the same as those of <paramref name="obj" />; otherwise, <see langword="false" />.</returns>
    public override bool Equals(object obj)
        => ReferenceEquals(this, obj)
           || obj is ChangeSummary<TTotalChanges, TCount, TReplaced, TAdds, TRefreshes, TRemoves> other
           && EqualityComparer<TTotalChanges>.Default.Equals(this.TotalChanges, other.TotalChanges)
           && EqualityComparer<TCount>.Default.Equals(this.Count, other.Count)
           && EqualityComparer<TReplaced>.Default.Equals(this.Replaced, other.Replaced)
           && EqualityComparer<TAdds>.Default.Equals(this.Adds, other.Adds)
           && EqualityComparer<TRefreshes>.Default.Equals(this.Refreshes, other.Refreshes)
           && EqualityComparer<TRemoves>.Default.Equals(this.Removes, other.Removes);

    /// <summary>
    /// Returns a hash value for this tuple value.
    /// </summary>
    /// <returns>A hash value for this tuple value.</returns>
    public override int GetHashCode()
        => unchecked((((((1813297496 * -1521134295 + EqualityComparer<TTotalChanges>.Default.GetHashCode(this.TotalChanges)) * -1521134295
                         + EqualityComparer<TCount>.Default.GetHashCode(this.Count)) * -1521134295
                        + EqualityComparer<TReplaced>.Default.GetHashCode(this.Replaced)) * -1521134295
                       + EqualityComparer<TAdds>.Default.GetHashCode(this.Adds)) * -1521134295
                      + EqualityComparer<TRefreshes>.Default.GetHashCode(this.Refreshes)) * -1521134295
                     + EqualityComparer<TRemoves>.Default.GetHashCode(this.Removes));

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
        => string.Format((IFormatProvider)null, StringDecoder.GetString(17582), new object[]
        {
            this.TotalChanges?.ToString(),
            this.Count?.ToString(),
            this.Replaced?.ToString(),
            this.Adds?.ToString(),
            this.Refreshes?.ToString(),
            this.Removes?.ToString()
        });
}
