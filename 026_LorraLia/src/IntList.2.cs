/*
 * Stores ints in an array that starts at 16 slots and doubles when full; ToArray copies out only
 * the filled part.
 */
using System;

internal sealed class IntList {
    public IntList() {
        this.items = new int[16];
    }

    public int Count {
        get { return this.count; }
    }

    public int this[int index] {
        get { return this.items[index]; }
    }

    public int Add(int value) {
        if (this.count == this.items.Length) {
            // Doubling from a starting size of 16 never yields zero, so each grow step adds room.
            var array = new int[this.count * 2];
            Array.Copy(this.items, 0, array, 0, this.count);
            this.items = array;
        }

        this.items[this.count] = value;
        // Returns the slot just written, e.g. 0 on the first Add, then advances count.
        return this.count++;
    }

    public int[] ToArray() {
        var array = new int[this.count];
        Array.Copy(this.items, 0, array, 0, this.count);
        return array;
    }

    private int[] items;

    private int count;
}
