/*
 * Bundles five values whose types the caller picks into one read-only object compared by content.
 * Two snapshots are equal when each pair of fields matches under its type's default equality
 * comparer. GetHashCode folds the same five fields in the same order, so equal snapshots hash
 * alike and can serve as dictionary keys. ToString fills a format string, looked up by number from
 * StringResolver, with the text of each field.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class EnvironmentSnapshot<TMachineName, TUserName, TWorkingSet, TSystemDirectory, TUserInteractive>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TMachineName machineName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TUserName userName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TWorkingSet workingSet;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TSystemDirectory systemDirectory;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TUserInteractive userInteractive;

    public TMachineName MachineName => machineName;

    public TUserName UserName => userName;

    public TWorkingSet WorkingSet => workingSet;

    public TSystemDirectory SystemDirectory => systemDirectory;

    public TUserInteractive UserInteractive => userInteractive;

    [DebuggerHidden]
    public EnvironmentSnapshot(TMachineName machineName, TUserName userName, TWorkingSet workingSet, TSystemDirectory systemDirectory, TUserInteractive userInteractive)
    {
        this.machineName = machineName;
        this.userName = userName;
        this.workingSet = workingSet;
        this.systemDirectory = systemDirectory;
        this.userInteractive = userInteractive;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var other = obj as EnvironmentSnapshot<TMachineName, TUserName, TWorkingSet, TSystemDirectory, TUserInteractive>;
        // If obj is null or another type, the cast leaves other null, so this test fails and the
        // null check below returns false.
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Fields are compared in declaration order and the chain stops at the first mismatch; the
        // default comparers treat two null fields as equal.
        return other != null &&
               EqualityComparer<TMachineName>.Default.Equals(machineName, other.machineName) &&
               EqualityComparer<TUserName>.Default.Equals(userName, other.userName) &&
               EqualityComparer<TWorkingSet>.Default.Equals(workingSet, other.workingSet) &&
               EqualityComparer<TSystemDirectory>.Default.Equals(systemDirectory, other.systemDirectory) &&
               EqualityComparer<TUserInteractive>.Default.Equals(userInteractive, other.userInteractive);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Unchecked arithmetic lets each multiply wrap on overflow instead of throwing. Every step
        // multiplies the running total before adding the next field, so swapping two field values
        // usually changes the result.
        var hash = unchecked(264883562 * -1521134295);
        hash = unchecked(hash + EqualityComparer<TMachineName>.Default.GetHashCode(machineName));
        hash = unchecked(hash * -1521134295 + EqualityComparer<TUserName>.Default.GetHashCode(userName));
        hash = unchecked(hash * -1521134295 + EqualityComparer<TWorkingSet>.Default.GetHashCode(workingSet));
        hash = unchecked(hash * -1521134295 + EqualityComparer<TSystemDirectory>.Default.GetHashCode(systemDirectory));
        return unchecked(hash * -1521134295 + EqualityComparer<TUserInteractive>.Default.GetHashCode(userInteractive));
    }

    [DebuggerHidden]
    public override string ToString()
    {
        var format = StringResolver.GetString(4698);
        // A null field becomes a null entry, which string.Format writes as empty text, so null
        // fields do not throw here.
        var values = new object[]
        {
            machineName?.ToString(),
            userName?.ToString(),
            workingSet?.ToString(),
            systemDirectory?.ToString(),
            userInteractive?.ToString()
        };
        return string.Format(null, format, values);
    }
}
