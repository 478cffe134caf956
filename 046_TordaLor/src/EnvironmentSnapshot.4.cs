/*
 * Bundles five values of independent generic types into one immutable object with value semantics.
 * Equals compares all five fields, GetHashCode mixes the same five, and ToString fills a format
 * string fetched from StringTable. The fields are readonly and set only by the constructor, so
 * equal instances keep equal hash codes and can serve as dictionary or set keys.
 */
using System.Diagnostics;

internal sealed class EnvironmentSnapshot<TMachineName, TUserName, TWorkingSet, TSystemDirectory, TUserInteractive> {
	/// <summary>
	/// Backing fields are hidden from the debugger's variable view; the read-only properties show
	/// the same values.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly TMachineName _machineName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TUserName _userName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TWorkingSet _workingSet;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TSystemDirectory _systemDirectory;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TUserInteractive _userInteractive;

    public TMachineName MachineName
    {
	    get
	    {
		    return _machineName;
	    }
    }

    public TUserName UserName
    {
	    get
	    {
		    return _userName;
	    }
    }

    public TWorkingSet WorkingSet
    {
	    get
	    {
		    return _workingSet;
	    }
    }

    public TSystemDirectory SystemDirectory
    {
	    get
	    {
		    return _systemDirectory;
	    }
    }

    public TUserInteractive UserInteractive
    {
	    get
	    {
		    return _userInteractive;
	    }
    }

    [DebuggerHidden]
    public EnvironmentSnapshot(TMachineName machineName, TUserName userName, TWorkingSet workingSet, TSystemDirectory systemDirectory, TUserInteractive userInteractive)
    {
	    _machineName = machineName;
	    _userName = userName;
	    _workingSet = workingSet;
	    _systemDirectory = systemDirectory;
	    _userInteractive = userInteractive;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
	EnvironmentSnapshot<TMachineName, TUserName, TWorkingSet, TSystemDirectory, TUserInteractive> other = obj as EnvironmentSnapshot<TMachineName, TUserName, TWorkingSet, TSystemDirectory, TUserInteractive>;
	// The class defines no == overload, so this is a reference check: an instance equals itself
	// without reading any field. A null argument or an object of another type, including other
	// type arguments, makes 'as' yield null and returns false.
	if (this != other)
	{
		if (null != other)
		{
			// Fields are compared in declaration order with each type's default comparer, stopping
			// at the first mismatch; two nulls compare equal.
			if (System.Collections.Generic.EqualityComparer<TMachineName>.Default.Equals(_machineName, other._machineName))
			{
				if (System.Collections.Generic.EqualityComparer<TUserName>.Default.Equals(_userName, other._userName))
				{
					if (System.Collections.Generic.EqualityComparer<TWorkingSet>.Default.Equals(_workingSet, other._workingSet))
					{
						if (System.Collections.Generic.EqualityComparer<TSystemDirectory>.Default.Equals(_systemDirectory, other._systemDirectory))
						{
							return System.Collections.Generic.EqualityComparer<TUserInteractive>.Default.Equals(_userInteractive, other._userInteractive);
						}
						return false;
					}
					return false;
				}
				return false;
			}
			return false;
		}
		return false;
	}
	return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Seeds with a fixed constant, then for each field in declaration order multiplies the
        // running value by the same multiplier and adds that field's default-comparer hash, where
        // null contributes 0; swapping values between fields therefore usually changes the result.
        return ((((unchecked(264883562 * -1521134295) + System.Collections.Generic.EqualityComparer<TMachineName>.Default.GetHashCode(_machineName)) * -1521134295 + System.Collections.Generic.EqualityComparer<TUserName>.Default.GetHashCode(_userName)) * -1521134295 + System.Collections.Generic.EqualityComparer<TWorkingSet>.Default.GetHashCode(_workingSet)) * -1521134295 + System.Collections.Generic.EqualityComparer<TSystemDirectory>.Default.GetHashCode(_systemDirectory)) * -1521134295 + System.Collections.Generic.EqualityComparer<TUserInteractive>.Default.GetHashCode(_userInteractive);
    }

    [DebuggerHidden]
    public override string ToString()
    {
	// Null fields become null entries, printed as empty text; the null provider means
	// current-culture formatting.
	return string.Format(null, StringTable.Lookup(12772), new object[5]
	{
		(_machineName != null) ? _machineName.ToString() : null,
		(_userName != null) ? _userName.ToString() : null,
		(_workingSet != null) ? _workingSet.ToString() : null,
		(_systemDirectory != null) ? _systemDirectory.ToString() : null,
		(_userInteractive != null) ? _userInteractive.ToString() : null
	});
    }
}
