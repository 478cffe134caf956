/*
 * A growable int list: Add appends and doubles storage when full, the indexer reads stored slots,
 * and ToArray copies out the first Count items.
 */
using System;

internal sealed class IntList {
    private int[] heartbeatOffsets;
    private int count;
    public int Count => count;
    public int this[int index] => heartbeatOffsets[index];

    public IntList() {
        this.heartbeatOffsets = new int[16];
    }

    public int Add(int sampleIndex) {
        if (count == heartbeatOffsets.Length) {
            // Capacity starts at 16, so growth goes 16 to 32 to 64, and count is never zero here.
            int[] destinationArray = new int[count * 2];
            Array.Copy(heartbeatOffsets, 0, destinationArray, 0, count);
            heartbeatOffsets = destinationArray;
        }
        heartbeatOffsets[count] = sampleIndex;
        // Returns the slot index just written, then advances count.
        return count++;
    }

    public int[] ToArray() {
        int[] destinationArray = new int[this.count];
        Array.Copy(this.heartbeatOffsets, 0, destinationArray, 0, this.count);
        return destinationArray;
    }
}
