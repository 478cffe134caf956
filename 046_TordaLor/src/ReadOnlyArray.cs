/// <summary>
/// Wraps an existing array behind the non-generic and generic list and collection interfaces, so
/// callers can read, count, search, copy and enumerate it but cannot change it; every mutating
/// member throws NotSupportedException. All members are explicit interface implementations, so they
/// are reachable only through an interface-typed reference. Reads go straight to the wrapped array,
/// so later changes the creator makes to that array show through.
/// </summary>
internal sealed class ReadOnlyArray<T> : System.Collections.IEnumerable, System.Collections.ICollection, System.Collections.IList, System.Collections.Generic.IEnumerable<T>, System.Collections.Generic.IReadOnlyCollection<T>, System.Collections.Generic.IReadOnlyList<T>, System.Collections.Generic.ICollection<T>, System.Collections.Generic.IList<T> {
    private readonly T[] _items;
    public ReadOnlyArray(T[] items) {
        // The array reference is stored as given, not copied; a null argument is accepted here and
        // only fails when a member first uses it.
        _items = items;
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        // The array's own non-generic enumerator yields elements boxed as object.
        return _items.GetEnumerator();
    }
    int System.Collections.ICollection.Count {
        get {
            return _items.Length;
        }
    }
    bool System.Collections.ICollection.IsSynchronized {
        get {
            return false;
        }
    }
    object System.Collections.ICollection.SyncRoot {
        get {
            // Returns the wrapper itself as the lock object, since IsSynchronized is false and no
            // member locks internally.
            return this;
        }
    }
    void System.Collections.ICollection.CopyTo(System.Array array, int index) {
        _items.CopyTo(array, index);
    }
    object System.Collections.IList.this[int index] {
        get {
            return _items[index];
        }
        set {
            // Writes are rejected even for a valid index, so this view never alters the array.
            throw new System.NotSupportedException();
        }
    }
    bool System.Collections.IList.IsFixedSize {
        get {
            // IsFixedSize and IsReadOnly both report true, matching the throwing Add, Insert,
            // Remove and indexer setters.
            return true;
        }
    }
    bool System.Collections.IList.IsReadOnly {
        get {
            return true;
        }
    }
    int System.Collections.IList.Add(object value) {
        throw new System.NotSupportedException();
    }
    void System.Collections.IList.Clear() {
        throw new System.NotSupportedException();
    }
    bool System.Collections.IList.Contains(object value) {
        // Contains and IndexOf reuse the array's IList implementation, which compares with Equals;
        // IndexOf gives -1 when nothing matches.
        return ((System.Collections.IList)_items).Contains(value);
    }
    int System.Collections.IList.IndexOf(object value) {
        return ((System.Collections.IList)_items).IndexOf(value);
    }
    void System.Collections.IList.Insert(int index, object value) {
        throw new System.NotSupportedException();
    }
    void System.Collections.IList.Remove(object value) {
        throw new System.NotSupportedException();
    }
    void System.Collections.IList.RemoveAt(int index) {
        throw new System.NotSupportedException();
    }
    System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator() {
        // The cast selects the array's typed IEnumerable<T> enumerator instead of the boxed
        // non-generic one.
        return ((System.Collections.Generic.IEnumerable<T>)_items).GetEnumerator();
    }
    int System.Collections.Generic.IReadOnlyCollection<T>.Count {
        get {
            return _items.Length;
        }
    }
    T System.Collections.Generic.IReadOnlyList<T>.this[int index] {
        get {
            return _items[index];
        }
    }
    int System.Collections.Generic.ICollection<T>.Count {
        get {
            return _items.Length;
        }
    }
    bool System.Collections.Generic.ICollection<T>.IsReadOnly {
        get {
            return true;
        }
    }
    void System.Collections.Generic.ICollection<T>.Add(T value) {
        throw new System.NotSupportedException();
    }
    void System.Collections.Generic.ICollection<T>.Clear() {
        throw new System.NotSupportedException();
    }
    bool System.Collections.Generic.ICollection<T>.Contains(T value) {
        // Searches use default equality for T through the array's own implementation.
        return ((System.Collections.Generic.ICollection<T>)_items).Contains(value);
    }
    void System.Collections.Generic.ICollection<T>.CopyTo(T[] array, int index) {
        ((System.Collections.Generic.ICollection<T>)_items).CopyTo(array, index);
    }
    bool System.Collections.Generic.ICollection<T>.Remove(T value) {
        // Remove throws rather than returning false, so callers cannot mistake a rejected removal
        // for a missing item.
        throw new System.NotSupportedException();
    }
    T System.Collections.Generic.IList<T>.this[int index] {
        get {
            return _items[index];
        }
        set {
            throw new System.NotSupportedException();
        }
    }
    int System.Collections.Generic.IList<T>.IndexOf(T value) {
        return ((System.Collections.Generic.IList<T>)_items).IndexOf(value);
    }
    void System.Collections.Generic.IList<T>.Insert(int index, T value) {
        throw new System.NotSupportedException();
    }
    void System.Collections.Generic.IList<T>.RemoveAt(int index) {
        throw new System.NotSupportedException();
    }
}
