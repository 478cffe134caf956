/*
 * Stores ints in an array that doubles in size when full; only the first Count slots are valid.
 */
using System;

internal sealed class GrowableIntList
{
	private int[] items;

	private int count;

	public int Count => count;

	public int this[int index] => items[index];

	public GrowableIntList()
	{
		items = new int[16];
	}

	public int Add(int value)
	{
		if (count == items.Length)
		{
			// Capacity starts at 16, so doubling never yields zero: 16 becomes 32.
			int[] array = new int[count * 2];
			Array.Copy(items, 0, array, 0, count);
			items = array;
		}
		items[count] = value;
		// Returns the new value's index.
		return count++;
	}

	public int[] ToArray()
	{
		int[] array = new int[count];
		Array.Copy(items, 0, array, 0, count);
		return array;
	}
}
