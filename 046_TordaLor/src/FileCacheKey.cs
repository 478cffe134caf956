/*
 * Immutable four-part key whose equality and hash cover all four values. Two instances match in
 * hash-based collections exactly when every part is equal under its type's default comparer. The
 * constructor stores its arguments in order into Name, File, Threshold and LockingModel, and
 * ToString prints them with labels.
 */
using System;
using System.Collections.Generic;

internal sealed class FileCacheKey<TTarget, TSource, TQuery, TOutput>
{
    public TTarget Name { get; }
    public TSource File { get; }
    public TQuery Threshold { get; }
    public TOutput LockingModel { get; }

    public FileCacheKey(TTarget friendlyName, TSource sourceFile, TQuery queryStatement, TOutput outputType)
    {
        Name = friendlyName;
        File = sourceFile;
        Threshold = queryStatement;
        LockingModel = outputType;
    }

    /// <summary>
    /// Same reference returns true at once. Otherwise null, or a key with different type arguments,
    /// fails the pattern and returns false before any part is compared.
    /// </summary>
    public override bool Equals(object? other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return other is FileCacheKey<TTarget, TSource, TQuery, TOutput> key &&
               EqualityComparer<TTarget>.Default.Equals(Name, key.Name) &&
               EqualityComparer<TSource>.Default.Equals(File, key.File) &&
               EqualityComparer<TQuery>.Default.Equals(Threshold, key.Threshold) &&
               EqualityComparer<TOutput>.Default.Equals(LockingModel, key.LockingModel);
    }

    public override int GetHashCode()
    {
        // Each part is folded in by multiplying the running value and adding that part's hash, so
        // the order of parts changes the result; a null part adds the default comparer's hash for
        // null.
        var hash = 904936100;
        hash = hash * -1521134295 + EqualityComparer<TTarget>.Default.GetHashCode(Name);
        hash = hash * -1521134295 + EqualityComparer<TSource>.Default.GetHashCode(File);
        hash = hash * -1521134295 + EqualityComparer<TQuery>.Default.GetHashCode(Threshold);
        return hash * -1521134295 + EqualityComparer<TOutput>.Default.GetHashCode(LockingModel);
    }

    public override string ToString()
    {
        return $"Query: {this.Name}, Source: {this.File}, Statement: {this.Threshold}, OutputType: {this.LockingModel}";
    }
}
