/*
 * Holds five values of caller-chosen types, set once by the constructor and never changed, with
 * equality, hashing and a readable text form. Equals and GetHashCode compare the same five
 * properties through EqualityComparer<T>.Default, so two snapshots that are equal also hash alike
 * and can be used as dictionary keys.
 */
using System;
using System.Collections.Generic;

internal sealed class EnvironmentSnapshot<T1, T2, T3, T4, T5>
{
    public EnvironmentSnapshot(T1 machineName, T2 userName, T3 workingSet, T4 systemDirectory, T5 userInteractive)
    {
        MachineName = machineName;
        UserName = userName;
        WorkingSet = workingSet;
        SystemDirectory = systemDirectory;
        UserInteractive = userInteractive;
    }

    public T1 MachineName { get; }

    public T2 UserName { get; }

    public T3 WorkingSet { get; }

    public T4 SystemDirectory { get; }

    public T5 UserInteractive { get; }

    public override bool Equals(object? obj)
    {
        // The "as" cast yields null both for a null argument and for any other type, so the null
        // check below covers both cases.
        var other = obj as EnvironmentSnapshot<T1, T2, T3, T4, T5>;
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return other != null
               && EqualityComparer<T1>.Default.Equals(MachineName, other.MachineName)
               && EqualityComparer<T2>.Default.Equals(UserName, other.UserName)
               && EqualityComparer<T3>.Default.Equals(WorkingSet, other.WorkingSet)
               && EqualityComparer<T4>.Default.Equals(SystemDirectory, other.SystemDirectory)
               && EqualityComparer<T5>.Default.Equals(UserInteractive, other.UserInteractive);
    }

    public override int GetHashCode()
    {
        // Each step multiplies the running value by a fixed constant and adds the next property's
        // hash, so property order changes the result; overflow wraps because C# integer arithmetic
        // is unchecked by default.
        int hashCode = 264883562;
        hashCode = hashCode * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(MachineName);
        hashCode = hashCode * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(UserName);
        hashCode = hashCode * -1521134295 + EqualityComparer<T3>.Default.GetHashCode(WorkingSet);
        hashCode = hashCode * -1521134295 + EqualityComparer<T4>.Default.GetHashCode(SystemDirectory);
        hashCode = hashCode * -1521134295 + EqualityComparer<T5>.Default.GetHashCode(UserInteractive);
        return hashCode;
    }

    public override string ToString()
    {
        // nameof on the generic type gives the bare name without type arguments, and doubled
        // braces print literal braces, e.g. "EnvironmentSnapshot { MachineName = A, ... }".
        return $"{nameof(EnvironmentSnapshot<T1, T2, T3, T4, T5>)} {{ {nameof(MachineName)} = {MachineName}, {nameof(UserName)} = {UserName}, {nameof(WorkingSet)} = {WorkingSet}, {nameof(SystemDirectory)} = {SystemDirectory}, {nameof(UserInteractive)} = {UserInteractive} }}";
    }
}
