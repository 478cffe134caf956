/*
 * Holds four values of caller-chosen types, set once by the constructor, and compares, hashes and
 * prints them by value. Equals and GetHashCode use the same four properties through
 * EqualityComparer<T>.Default, so instances that are equal also hash alike.
 */
using System;
using System.Collections.Generic;

internal sealed class FileLockSettings<T1, T2, T3, T4>
{
    public FileLockSettings(T1 name, T2 file, T3 threshold, T4 lockingModel)
    {
        Name = name;
        File = file;
        Threshold = threshold;
        LockingModel = lockingModel;
    }

    public T1 Name { get; }

    public T2 File { get; }

    public T3 Threshold { get; }

    public T4 LockingModel { get; }

    public override bool Equals(object? obj)
    {
        var other = obj as FileLockSettings<T1, T2, T3, T4>;
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return other != null
               && EqualityComparer<T1>.Default.Equals(Name, other.Name)
               && EqualityComparer<T2>.Default.Equals(File, other.File)
               && EqualityComparer<T3>.Default.Equals(Threshold, other.Threshold)
               && EqualityComparer<T4>.Default.Equals(LockingModel, other.LockingModel);
    }

    public override int GetHashCode()
    {
        // The seed differs from the other holder types, but the combining is the same: multiply,
        // then add each property's hash in declaration order.
        int hashCode = 904936100;
        hashCode = hashCode * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(Name);
        hashCode = hashCode * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(File);
        hashCode = hashCode * -1521134295 + EqualityComparer<T3>.Default.GetHashCode(Threshold);
        hashCode = hashCode * -1521134295 + EqualityComparer<T4>.Default.GetHashCode(LockingModel);
        return hashCode;
    }

    public override string ToString()
    {
        // Unlike the other holders, this prints only the pairs, with no type name or braces, e.g.
        // "Name = a, File = b, Threshold = 3, LockingModel = m".
        return $"{nameof(Name)} = {Name}, {nameof(File)} = {File}, {nameof(Threshold)} = {Threshold}, {nameof(LockingModel)} = {LockingModel}";
    }
}
