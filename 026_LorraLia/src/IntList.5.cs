/*
 * Append-only list of ints over an array that starts with 16 slots and doubles its size whenever
 * it fills.
 */
using System;

sealed class IntList {
	int[] items;
	int count;
	public int Count { get { return count; } }
	public int this[int index] { get { return items[index]; } }
	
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
		// Returns the slot just written, then increments the count; for example, the first Add
		// returns 0.
		return count++;
	}
	public int[] ToArray() {
		int[] result = new int[count];
		System.Array.Copy(items, 0, result, 0, count);
		return result;
	}
}
