/*
 * Keeps ints in an array that starts with 16 slots and doubles when full, copying only the used
 * part across.
 */
using System;

internal sealed class IntList
{
    private int[] items;
    private int count;
    public int Count { get { return this.count; } }
    public int this[int index] { get { return this.items[index]; } }
    public IntList() { this.items = new int[16]; }
    /// <summary>
    /// Returns the index just filled, so the first Add returns 0, and the seventeenth grows the
    /// array to 32.
    /// </summary>
    public int Add(int value) { if (this.count == this.items.Length) { int[] a = new int[this.count << 1]; System.Array.Copy(this.items, 0, a, 0, this.count); this.items = a; } this.items[this.count] = value; return this.count++; }
    public int[] ToArray() { int[] a = new int[this.count]; System.Array.Copy(this.items, 0, a, 0, this.count); return a; }
}
