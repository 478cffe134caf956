/*
 * Appends ints to an array that starts at 16 slots and doubles when full; Add returns each value's
 * index.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class IntList
{
	private int[] items;

	private int count;

	public int Count => count;

	[IndexerName("at")]
	public int this[int index] => items[index];

	public IntList()
	{
		items = new int[16];
	}

	public int Add(int value)
	{
		if (count == items.Length)
		{
			// With 16 items stored, the next Add copies them into 32 slots.
			int[] array = new int[count * 2];
			Array.Copy(items, 0, array, 0, count);
			items = array;
		}
		items[count] = value;
		return count++;
	}

	public int[] ToArray()
	{
		int[] array = new int[count];
		Array.Copy(items, 0, array, 0, count);
		return array;
	}
}
