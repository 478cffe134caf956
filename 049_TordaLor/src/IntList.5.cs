/*
 * Growable int buffer: Add appends a value and returns its index, doubling capacity from 16
 * whenever the array is full; ToArray copies out only the first Count entries.
 */
using System;

internal sealed class IntList {
    private int[] items;

    private int count;

    public IntList() {
        items = new int[0x10];
    }

    public int Count {
        get { return count; }
    }

    public int this[int index] {
        get { return items[index]; }
    }

    public int Add(int value) {
        if (count == items.Length) {
            var a = new int[count * 2];
            Array.Copy(items, 0, a, 0, count);
            items = a;
        }

        items[count] = value;
        // Post-increment returns the slot just written, so the first Add returns 0 and the
        // seventeenth returns 16 after growth to 32.
        return count++;
    }

    public int[] ToArray() {
        var a = new int[count];
        Array.Copy(items, 0, a, 0, count);
        return a;
    }
}
