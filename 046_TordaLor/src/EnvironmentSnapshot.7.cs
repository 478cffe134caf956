/*
 * Holds five values of independent generic types as an immutable record with value equality. Two
 * snapshots are equal when each pair of components is equal under that type's default comparer,
 * and equal snapshots give equal hash codes, so instances can serve as dictionary or set keys. The
 * text form fills a format string fetched from StringLookup with the components in constructor
 * order.
 */
using System.Collections.Generic;

internal sealed class EnvironmentSnapshot<TMachineName, TUserName, TWorkingSet, TSystemDirectory, TUserInteractive>
{
    public EnvironmentSnapshot(TMachineName machineName, TUserName userName, TWorkingSet workingSet, TSystemDirectory systemDirectory, TUserInteractive userInteractive)
    {
        MachineName = machineName;
        UserName = userName;
        WorkingSet = workingSet;
        SystemDirectory = systemDirectory;
        UserInteractive = userInteractive;
    }

    public TMachineName MachineName { get; }
    public TUserName UserName { get; }
    public TWorkingSet WorkingSet { get; }
    public TSystemDirectory SystemDirectory { get; }
    public TUserInteractive UserInteractive { get; }

    public override bool Equals(object obj)
    {
        // A null argument fails the type pattern and yields false, and only this exact closed
        // generic type can match.
        return this == obj || obj is EnvironmentSnapshot<TMachineName, TUserName, TWorkingSet, TSystemDirectory, TUserInteractive> other && EqualityComparer<TMachineName>.Default.Equals(MachineName, other.MachineName) && EqualityComparer<TUserName>.Default.Equals(UserName, other.UserName) && EqualityComparer<TWorkingSet>.Default.Equals(WorkingSet, other.WorkingSet) && EqualityComparer<TSystemDirectory>.Default.Equals(SystemDirectory, other.SystemDirectory) && EqualityComparer<TUserInteractive>.Default.Equals(UserInteractive, other.UserInteractive);
    }

    public override int GetHashCode()
    {
        // Unchecked lets the constant seed product wrap instead of failing compilation, and
        // components combine in a fixed order, so swapping two values usually changes the hash.
        return ((((unchecked(264883562 * -1521134295) + EqualityComparer<TMachineName>.Default.GetHashCode(MachineName)) * -1521134295 + EqualityComparer<TUserName>.Default.GetHashCode(UserName)) * -1521134295 + EqualityComparer<TWorkingSet>.Default.GetHashCode(WorkingSet)) * -1521134295 + EqualityComparer<TSystemDirectory>.Default.GetHashCode(SystemDirectory)) * -1521134295 + EqualityComparer<TUserInteractive>.Default.GetHashCode(UserInteractive);
    }

    public override string ToString()
    {
        // Null components pass null, which string.Format renders as empty text, and the null
        // provider means the current culture formats values.
        return string.Format(null, StringLookup.GetText(28252), MachineName?.ToString(), UserName?.ToString(), WorkingSet?.ToString(), SystemDirectory?.ToString(), UserInteractive?.ToString());
    }
}
