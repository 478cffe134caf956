/// <summary>
/// A growable list of ints that only appends, reads by index and copies out a trimmed array.
/// </summary>
internal sealed class IntList {
    private int[] items;
    private int count;
    public int Count {
        get {
            return count;
        }
    }
    public int this[int index] {
        get {
            return items[index];
        }
    }
    public IntList() {
        items = new int[16];
    }
    public int Add(int value) {
        // The backing array doubles when full, so the seventeenth Add grows it from 16 to 32 slots
        // and returns index 16.
        if (count == items.Length) {
            int[] a = new int[count * 2];
            System.Array.Copy((System.Array)items, 0, (System.Array)a, 0, count);
            items = a;
        }
        items[count] = value;
        return count++;
    }
    /// <summary>
    /// Returns a fresh array of exactly Count items, without the unused capacity.
    /// </summary>
    public int[] ToArray() {
        int[] a = new int[count];
        System.Array.Copy((System.Array)items, 0, (System.Array)a, 0, count);
        return a;
    }
}
