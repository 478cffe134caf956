/*
 * Bundles four values of caller-chosen types into an immutable object compared by value. Equals
 * checks the four fields pairwise with each type's default comparer, and GetHashCode mixes the
 * same fields so that equal objects hash alike. ToString fills a format string fetched from
 * StringResolver by numeric key.
 */
using System.Collections.Generic;
using TordaLor.Scaffolding;
internal sealed class FileLockSettings<TName, TFile, TThreshold, TLockingModel> {
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
private readonly TName name;
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
private readonly TFile file;
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
private readonly TThreshold threshold;
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
private readonly TLockingModel lockingModel;
public TName Name {
    get {
        return this.name;
    }
}
public TFile File {
    get {
        return this.file;
    }
}
public TThreshold Threshold {
    get {
        return this.threshold;
    }
}
public TLockingModel LockingModel {
    get {
        return this.lockingModel;
    }
}
[System.Diagnostics.DebuggerHidden]
public FileLockSettings(TName name, TFile file, TThreshold threshold, TLockingModel lockingModel) {
this.name = name;
this.file = file;
this.threshold = threshold;
this.lockingModel = lockingModel;
}
[System.Diagnostics.DebuggerHidden]
public override bool Equals(object obj) {
// A null argument or an object of another type leaves other null, and the method returns false.
// The reference test below returns true for the same instance before any field is compared.
FileLockSettings<TName, TFile, TThreshold, TLockingModel> other = obj as FileLockSettings<TName, TFile, TThreshold, TLockingModel>;
if (this != other) {
	if (other == null
	    || !EqualityComparer<TName>.Default.Equals(this.name, other.name)
	    || !EqualityComparer<TFile>.Default.Equals(this.file, other.file)
	    || !EqualityComparer<TThreshold>.Default.Equals(this.threshold, other.threshold)
	    || !EqualityComparer<TLockingModel>.Default.Equals(this.lockingModel, other.lockingModel)) {
		return false;
	}
}
return true;
}
[System.Diagnostics.DebuggerHidden]
public override int GetHashCode() {
// If Equals changes which fields it compares, this method needs the same change, or equal objects
// could hash differently in dictionaries and sets.
int hash = unchecked(904936100 * -1521134295) + EqualityComparer<TName>.Default.GetHashCode(this.name);
hash = hash * -1521134295 + EqualityComparer<TFile>.Default.GetHashCode(this.file);
hash = hash * -1521134295 + EqualityComparer<TThreshold>.Default.GetHashCode(this.threshold);
return hash * -1521134295 + EqualityComparer<TLockingModel>.Default.GetHashCode(this.lockingModel);
}
[System.Diagnostics.DebuggerHidden]
public override string ToString() {
string format = StringResolver.Resolve(31256);
object[] args = new object[4];
// Null fields pass as null arguments and appear empty in the result instead of throwing.
args[0] = this.name != null ? this.name.ToString() : null;
args[1] = this.file != null ? this.file.ToString() : null;
args[2] = this.threshold != null ? this.threshold.ToString() : null;
args[3] = this.lockingModel != null ? this.lockingModel.ToString() : null;
return string.Format((System.IFormatProvider)null, format, args);
}
}
