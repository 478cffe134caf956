/*
 * Stores four separator values of caller-chosen types in an immutable object with value semantics.
 * The constructor copies the arguments into readonly fields, and the properties return them
 * unchanged. Equals, GetHashCode and ToString each walk the four fields in the same order, so an
 * added field must be threaded through all three and through the constructor.
 */
using System.Collections.Generic;
using TordaLor.Scaffolding;
internal sealed class PathSeparators<TPathSeparator, TDirectorySeparatorChar, TAltDirectorySeparatorChar, TVolumeSeparatorChar> {
/// <summary>
/// The attribute keeps these fields out of debugger views, where the matching properties already
/// show the same values.
/// </summary>
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
private readonly TPathSeparator pathSeparator;
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
private readonly TDirectorySeparatorChar directorySeparatorChar;
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
private readonly TAltDirectorySeparatorChar altDirectorySeparatorChar;
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
private readonly TVolumeSeparatorChar volumeSeparatorChar;
public TPathSeparator PathSeparator {
    get {
        return this.pathSeparator;
    }
}
public TDirectorySeparatorChar DirectorySeparatorChar {
    get {
        return this.directorySeparatorChar;
    }
}
public TAltDirectorySeparatorChar AltDirectorySeparatorChar {
    get {
        return this.altDirectorySeparatorChar;
    }
}
public TVolumeSeparatorChar VolumeSeparatorChar {
    get {
        return this.volumeSeparatorChar;
    }
}
/// <summary>
/// Like the overrides below, this is marked DebuggerHidden, so the debugger steps over it instead
/// of stopping inside.
/// </summary>
[System.Diagnostics.DebuggerHidden]
public PathSeparators(TPathSeparator pathSeparator, TDirectorySeparatorChar directorySeparatorChar, TAltDirectorySeparatorChar altDirectorySeparatorChar, TVolumeSeparatorChar volumeSeparatorChar) {
this.pathSeparator = pathSeparator;
this.directorySeparatorChar = directorySeparatorChar;
this.altDirectorySeparatorChar = altDirectorySeparatorChar;
this.volumeSeparatorChar = volumeSeparatorChar;
}
[System.Diagnostics.DebuggerHidden]
public override bool Equals(object obj) {
PathSeparators<TPathSeparator, TDirectorySeparatorChar, TAltDirectorySeparatorChar, TVolumeSeparatorChar> other = obj as PathSeparators<TPathSeparator, TDirectorySeparatorChar, TAltDirectorySeparatorChar, TVolumeSeparatorChar>;
// The class has no operator overload, so != is a reference test. An instance compared with itself
// returns true at once, while a null or differently typed argument fails the null check and
// returns false.
if (this != other) {
	if (other == null
	    || !EqualityComparer<TPathSeparator>.Default.Equals(this.pathSeparator, other.pathSeparator)
	    || !EqualityComparer<TDirectorySeparatorChar>.Default.Equals(this.directorySeparatorChar, other.directorySeparatorChar)
	    || !EqualityComparer<TAltDirectorySeparatorChar>.Default.Equals(this.altDirectorySeparatorChar, other.altDirectorySeparatorChar)
	    || !EqualityComparer<TVolumeSeparatorChar>.Default.Equals(this.volumeSeparatorChar, other.volumeSeparatorChar)) {
		return false;
	}
}
return true;
}
[System.Diagnostics.DebuggerHidden]
public override int GetHashCode() {
// For example, two distinct objects built from the same four values pass every comparer in Equals.
// Each term here depends only on those values, so the two objects also get the same hash.
int hash = unchecked(2117664888 * -1521134295) + EqualityComparer<TPathSeparator>.Default.GetHashCode(this.pathSeparator);
hash = hash * -1521134295 + EqualityComparer<TDirectorySeparatorChar>.Default.GetHashCode(this.directorySeparatorChar);
hash = hash * -1521134295 + EqualityComparer<TAltDirectorySeparatorChar>.Default.GetHashCode(this.altDirectorySeparatorChar);
return hash * -1521134295 + EqualityComparer<TVolumeSeparatorChar>.Default.GetHashCode(this.volumeSeparatorChar);
}
[System.Diagnostics.DebuggerHidden]
public override string ToString() {
string format = StringResolver.Resolve(31468);
object[] args = new object[4];
// Values are turned into strings before formatting, so any format specifier in the resolved format
// string acts on strings, not on the original types.
args[0] = this.pathSeparator != null ? this.pathSeparator.ToString() : null;
args[1] = this.directorySeparatorChar != null ? this.directorySeparatorChar.ToString() : null;
args[2] = this.altDirectorySeparatorChar != null ? this.altDirectorySeparatorChar.ToString() : null;
args[3] = this.volumeSeparatorChar != null ? this.volumeSeparatorChar.ToString() : null;
return string.Format((System.IFormatProvider)null, format, args);
}
}
