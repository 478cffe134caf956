using System;

/// <summary>
/// Internal representation of an int buffer; preferrable to int[] where frequent addition is required
/// </summary>
internal sealed class IntList {
    int[] items;
    int count;

    public int Count {
        get { return count; }
    }

    [System.Runtime.CompilerServices.IndexerName("at")]
    public int this[int index] {
        // Reads the backing array directly, so an index past Count but below capacity returns a
        // stale or zero value.
        get { return items[index]; }
    }

    public IntList() {
        this.items = new int[16];
    }

    public int Add(int value) {
        if (count == items.Length) {
            // Capacity doubles when full, so 16 becomes 32 then 64, keeping adds cheap on average;
            // the new array holds the old items before the swap.
            int[] n = new int[count * 2];
            Array.Copy(items, 0, n, 0, count);
            items = n;
        }
        items[count] = value;
        // Returns the slot index the value was written to, then grows the count.
        return count++;
    }

    public int[] ToArray() {
        int[] n = new int[count];
        System.Array.Copy(items, 0, n, 0, count);
        return n;
    }
}
