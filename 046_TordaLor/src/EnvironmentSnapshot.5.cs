/*
 * Holds five separately typed values taken together and gives them value semantics. Two instances
 * are equal only when every position matches under its type's default equality comparer. The hash
 * code folds the five field hashes in declaration order, and the text form fills a format string
 * read from StringTable. The constructor is the only writer, so a hash code stays stable while an
 * instance sits in a dictionary or set.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

internal sealed class EnvironmentSnapshot<TMachineName, TUserName, TWorkingSet, TSystemDirectory, TUserInteractive>
{
    /// <summary>
    /// Hidden from the debugger's variable view so each value shows once, through its property.
    /// </summary>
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
    public override bool Equals([NotNullWhen(true)] object obj)
    {
        var other = obj as EnvironmentSnapshot<TMachineName, TUserName, TWorkingSet, TSystemDirectory, TUserInteractive>;
        // With no operator overload this compares references. The same instance is equal at once,
        // while a null or differently typed obj leaves other null and fails the first test below.
        if (this != other)
        {
            // Stops at the first field that differs, in declaration order.
            if (other == null || !EqualityComparer<TMachineName>.Default.Equals(machineName, other.machineName) || !EqualityComparer<TUserName>.Default.Equals(userName, other.userName) || !EqualityComparer<TWorkingSet>.Default.Equals(workingSet, other.workingSet) || !EqualityComparer<TSystemDirectory>.Default.Equals(systemDirectory, other.systemDirectory) || !EqualityComparer<TUserInteractive>.Default.Equals(userInteractive, other.userInteractive))
            {
                return false;
            }

            return true;
        }

        return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Each step multiplies the running value by one constant and adds the next field's hash,
        // wrapping on overflow. Because of the multiply, swapping two equal-typed values between
        // positions changes the result.
        return unchecked((((((264883562 * -1521134295 + EqualityComparer<TMachineName>.Default.GetHashCode(machineName)) * -1521134295 + EqualityComparer<TUserName>.Default.GetHashCode(userName)) * -1521134295 + EqualityComparer<TWorkingSet>.Default.GetHashCode(workingSet)) * -1521134295 + EqualityComparer<TSystemDirectory>.Default.GetHashCode(systemDirectory)) * -1521134295 + EqualityComparer<TUserInteractive>.Default.GetHashCode(userInteractive)));
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // A null field is passed as a null argument, which string.Format writes as empty text; the
        // null provider selects the current culture.
        return string.Format(null, StringTable.GetString(30734), (machineName != null) ? machineName.ToString() : null, (userName != null) ? userName.ToString() : null, (workingSet != null) ? workingSet.ToString() : null, (systemDirectory != null) ? systemDirectory.ToString() : null, (userInteractive != null) ? userInteractive.ToString() : null);
    }
}
