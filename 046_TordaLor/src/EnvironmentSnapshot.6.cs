/*
 * Holds five values of any type as an immutable record with value equality: the constructor stores
 * them in read-only fields, each property returns one unchanged, and Equals, GetHashCode and
 * ToString all read the same five fields in the same order. Two snapshots compare equal, and hash
 * alike, when their type arguments match and every field matches under the default comparer for
 * its type, so instances can serve as dictionary keys or set members.
 */
using System.Collections.Generic;

internal sealed class EnvironmentSnapshot<TMachineName, TUserName, TWorkingSet, TSystemDirectory, TUserInteractive>
{
    private readonly TMachineName machineName;
    private readonly TUserName userName;
    private readonly TWorkingSet workingSet;
    private readonly TSystemDirectory systemDirectory;
    private readonly TUserInteractive userInteractive;

    public EnvironmentSnapshot(TMachineName machineName, TUserName userName, TWorkingSet workingSet, TSystemDirectory systemDirectory, TUserInteractive userInteractive)
    {
        this.machineName = machineName;
        this.userName = userName;
        this.workingSet = workingSet;
        this.systemDirectory = systemDirectory;
        this.userInteractive = userInteractive;
    }

    public TMachineName MachineName => machineName;

    public TUserName UserName => userName;

    public TWorkingSet WorkingSet => workingSet;

    public TSystemDirectory SystemDirectory => systemDirectory;

    public TUserInteractive UserInteractive => userInteractive;

    public override bool Equals(object obj)
    {
        // A null argument or any other type, including a snapshot with different type arguments,
        // becomes null here, so the method returns false.
        var other = obj as EnvironmentSnapshot<TMachineName, TUserName, TWorkingSet, TSystemDirectory, TUserInteractive>;
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return other != null
               && EqualityComparer<TMachineName>.Default.Equals(machineName, other.machineName)
               && EqualityComparer<TUserName>.Default.Equals(userName, other.userName)
               && EqualityComparer<TWorkingSet>.Default.Equals(workingSet, other.workingSet)
               && EqualityComparer<TSystemDirectory>.Default.Equals(systemDirectory, other.systemDirectory)
               && EqualityComparer<TUserInteractive>.Default.Equals(userInteractive, other.userInteractive);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Each step multiplies the running hash and adds the next field's hash, wrapping
            // silently on overflow inside unchecked, so swapping two field values usually changes
            // the result.
            var hash = 264883562 * -1521134295 + EqualityComparer<TMachineName>.Default.GetHashCode(machineName);
            hash = hash * -1521134295 + EqualityComparer<TUserName>.Default.GetHashCode(userName);
            hash = hash * -1521134295 + EqualityComparer<TWorkingSet>.Default.GetHashCode(workingSet);
            hash = hash * -1521134295 + EqualityComparer<TSystemDirectory>.Default.GetHashCode(systemDirectory);
            hash = hash * -1521134295 + EqualityComparer<TUserInteractive>.Default.GetHashCode(userInteractive);
            return hash;
        }
    }

    public override string ToString()
    {
        // The template is fetched from the resource table by id; null fields are passed as null,
        // which string.Format writes as empty text.
        return string.Format(
            null,
            ResourceStrings.GetString(19949),
            machineName?.ToString(),
            userName?.ToString(),
            workingSet?.ToString(),
            systemDirectory?.ToString(),
            userInteractive?.ToString());
    }
}
