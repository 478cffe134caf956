/*
 * Holds five values of caller-chosen types in readonly fields, exposed through read-only
 * properties, and compares instances by value. Two instances are equal when every field matches
 * under its type's default comparer, and equal instances produce equal hash codes. ToString fills
 * a format string fetched from StringResolver by numeric key.
 */
using System.Collections.Generic;
using TordaLor.Scaffolding;
internal sealed class EnvironmentSnapshot<TMachineName, TUserName, TWorkingSet, TSystemDirectory, TUserInteractive> {
/// <summary>
/// Hiding the backing fields from the debugger leaves only the properties visible, so each value
/// appears once in watch windows.
/// </summary>
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
private readonly TMachineName machineName;
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
private readonly TUserName userName;
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
private readonly TWorkingSet workingSet;
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
private readonly TSystemDirectory systemDirectory;
[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
private readonly TUserInteractive userInteractive;
public TMachineName MachineName {
    get {
        return this.machineName;
    }
}
public TUserName UserName {
    get {
        return this.userName;
    }
}
public TWorkingSet WorkingSet {
    get {
        return this.workingSet;
    }
}
public TSystemDirectory SystemDirectory {
    get {
        return this.systemDirectory;
    }
}
public TUserInteractive UserInteractive {
    get {
        return this.userInteractive;
    }
}
[System.Diagnostics.DebuggerHidden]
public EnvironmentSnapshot(TMachineName machineName, TUserName userName, TWorkingSet workingSet, TSystemDirectory systemDirectory, TUserInteractive userInteractive) {
this.machineName = machineName;
this.userName = userName;
this.workingSet = workingSet;
this.systemDirectory = systemDirectory;
this.userInteractive = userInteractive;
}
[System.Diagnostics.DebuggerHidden]
public override bool Equals(object obj) {
// The as cast yields null for a null argument or any other type, including a different set of type
// arguments, and that makes the method return false. The class does not overload the operators, so
// != compares references, and the same instance is equal without checking any field.
EnvironmentSnapshot<TMachineName, TUserName, TWorkingSet, TSystemDirectory, TUserInteractive> other = obj as EnvironmentSnapshot<TMachineName, TUserName, TWorkingSet, TSystemDirectory, TUserInteractive>;
if (this != other) {
	// EqualityComparer Default treats two null fields as equal, so snapshots whose matching fields
	// are both null still compare equal.
	if (other == null
	    || !EqualityComparer<TMachineName>.Default.Equals(this.machineName, other.machineName)
	    || !EqualityComparer<TUserName>.Default.Equals(this.userName, other.userName)
	    || !EqualityComparer<TWorkingSet>.Default.Equals(this.workingSet, other.workingSet)
	    || !EqualityComparer<TSystemDirectory>.Default.Equals(this.systemDirectory, other.systemDirectory)
	    || !EqualityComparer<TUserInteractive>.Default.Equals(this.userInteractive, other.userInteractive)) {
		return false;
	}
}
return true;
}
[System.Diagnostics.DebuggerHidden]
public override int GetHashCode() {
// Folds the five field hashes in declaration order by multiply-then-add. The seed product is a
// constant expression that overflows int, and such an expression only compiles inside unchecked.
int hash = unchecked(264883562 * -1521134295) + EqualityComparer<TMachineName>.Default.GetHashCode(this.machineName);
hash = hash * -1521134295 + EqualityComparer<TUserName>.Default.GetHashCode(this.userName);
hash = hash * -1521134295 + EqualityComparer<TWorkingSet>.Default.GetHashCode(this.workingSet);
hash = hash * -1521134295 + EqualityComparer<TSystemDirectory>.Default.GetHashCode(this.systemDirectory);
return hash * -1521134295 + EqualityComparer<TUserInteractive>.Default.GetHashCode(this.userInteractive);
}
[System.Diagnostics.DebuggerHidden]
public override string ToString() {
string format = StringResolver.Resolve(30068);
object[] args = new object[5];
// Each value is converted with its own ToString first, and a null field becomes a null argument
// that string.Format renders as an empty string. The null provider means the current culture
// applies.
args[0] = this.machineName != null ? this.machineName.ToString() : null;
args[1] = this.userName != null ? this.userName.ToString() : null;
args[2] = this.workingSet != null ? this.workingSet.ToString() : null;
args[3] = this.systemDirectory != null ? this.systemDirectory.ToString() : null;
args[4] = this.userInteractive != null ? this.userInteractive.ToString() : null;
return string.Format((System.IFormatProvider)null, format, args);
}
}
