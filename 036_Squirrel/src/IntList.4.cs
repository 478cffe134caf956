/*
 * Growable int list that doubles its backing array whenever an Add finds it full, and returns each
 * value's position.
 */
using System;

internal sealed class IntList {
    private int[] items;
    private int count;

    public int Count {
        get { return count; }
    }

    public int this[int index] {
        get { return items[index]; }
    }

    public IntList() {
        items = new int[16];
    }

    public int Add(int value) {
        if (count == items.Length) {
            int[] grown = new int[count * 2];
            System.Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }
        items[count] = value;
        // Returns the slot just filled and then increments count, so the first Add returns 0.
        return count++;
    }

    public int[] ToArray() {
        int[] result = new int[count];
        System.Array.Copy(items, 0, result, 0, count);
        return result;
    }
}
