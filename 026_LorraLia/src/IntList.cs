/// <summary>
/// Keeps ints in an array that starts with 16 slots and doubles when full; Add gives the slot it
/// filled, and ToArray copies only the first Count values.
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
        if (count == items.Length) {
            // The seventeenth Add sees count 16 and moves the values into 32 slots.
            int[] grown = new int[count * 2];
            global::System.Array.Copy((global::System.Array)items, 0, (global::System.Array)grown, 0, count);
            items = grown;
        }
        items[count] = value;
        // Post-increment returns the slot just written, so the first Add returns 0.
        return count++;
    }
    public int[] ToArray() {
        int[] result = new int[count];
        global::System.Array.Copy((global::System.Array)items, 0, (global::System.Array)result, 0, count);
        return result;
    }
}
