/*
 * Growable int list: an array starting at 16 slots doubles when full, and values are appended,
 * read by index, or copied out.
 */
using System;

sealed class IntList {
	public IntList() {
		items = new int[16];
	}

	public int Count {
		get {
			return count;
		}
	}

	public int Add(int value) {
		if (count == items.Length) {
			var grown = new int[count * 2];
			Array.Copy(sourceArray: items, sourceIndex: 0, destinationArray: grown, destinationIndex: 0, length: count);
			items = grown;
		}
		items[count] = value;
		// Returns the slot just filled, so the first Add gives 0.
		return count++;
	}

	public int[] ToArray() {
		var array = new int[count];
		Array.Copy(sourceArray: items, sourceIndex: 0, destinationArray: array, destinationIndex: 0, length: count);
		return array;
	}

	private int[] items;
	private int count;

	public int this[int index] {
		get {
			return this.items[index];
		}
	}
}
