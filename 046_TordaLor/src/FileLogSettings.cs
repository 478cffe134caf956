/*
 * Holds four values as one immutable record, comparing, hashing and printing them as a unit, so
 * two settings with matching contents act as the same key.
 */
using System.Diagnostics;

internal sealed class FileLogSettings<TName, TFile, TThreshold, TLockingModel> {
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly TName _name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TFile _file;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TThreshold _threshold;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TLockingModel _lockingModel;

    public TName Name
    {
	    get
	    {
		    return _name;
	    }
    }

    public TFile File
    {
	    get
	    {
		    return _file;
	    }
    }

    public TThreshold Threshold
    {
	    get
	    {
		    return _threshold;
	    }
    }

    public TLockingModel LockingModel
    {
	    get
	    {
		    return _lockingModel;
	    }
    }

    [DebuggerHidden]
    public FileLogSettings(TName name, TFile file, TThreshold threshold, TLockingModel lockingModel)
    {
	    _name = name;
	    _file = file;
	    _threshold = threshold;
	    _lockingModel = lockingModel;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
	FileLogSettings<TName, TFile, TThreshold, TLockingModel> other = obj as FileLogSettings<TName, TFile, TThreshold, TLockingModel>;
	// Reference check first, so the same object returns true. If obj is null or not this exact
	// closed generic type, other is null and the method returns false.
	if (this != other)
	{
		if (null != other)
		{
			// Name, File, Threshold and LockingModel are checked in that order, and the first
			// unequal pair ends the comparison with false.
			if (System.Collections.Generic.EqualityComparer<TName>.Default.Equals(_name, other._name))
			{
				if (System.Collections.Generic.EqualityComparer<TFile>.Default.Equals(_file, other._file))
				{
					if (System.Collections.Generic.EqualityComparer<TThreshold>.Default.Equals(_threshold, other._threshold))
					{
						return System.Collections.Generic.EqualityComparer<TLockingModel>.Default.Equals(_lockingModel, other._lockingModel);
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
        // Folds the fields in the same order as Equals: each step multiplies by the fixed
        // multiplier and adds the next field's hash, so equal instances always hash alike.
        return (((unchecked(904936100 * -1521134295) + System.Collections.Generic.EqualityComparer<TName>.Default.GetHashCode(_name)) * -1521134295 + System.Collections.Generic.EqualityComparer<TFile>.Default.GetHashCode(_file)) * -1521134295 + System.Collections.Generic.EqualityComparer<TThreshold>.Default.GetHashCode(_threshold)) * -1521134295 + System.Collections.Generic.EqualityComparer<TLockingModel>.Default.GetHashCode(_lockingModel);
    }

    [DebuggerHidden]
    public override string ToString()
    {
	// The template comes from ResourceStrings by number; a null field is passed as null, and
	// string.Format renders it as an empty string.
	return string.Format(null, ResourceStrings.GetString(16064), new object[4]
	{
		(_name != null) ? _name.ToString() : null,
		(_file != null) ? _file.ToString() : null,
		(_threshold != null) ? _threshold.ToString() : null,
		(_lockingModel != null) ? _lockingModel.ToString() : null
	});
    }
}
