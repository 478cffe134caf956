/*
 * Append-only int list over an array that starts with sixteen slots and doubles in size whenever
 * it is full.
 */
using System;

internal sealed class IntList
{
	private int[] items;
	private int count;

	public int Count
	{
		get { return count; }
	}

	public int this[int index]
	{
		get { return items[index]; }
	}

	public IntList()
	{
		items = new int[16];
	}

	public int Add(int value)
	{
		if (count == items.Length)
		{
			var grown = new int[count * 2];
			Array.Copy(items, 0, grown, 0, count);
			items = grown;
		}
		items[count] = value;
		// Returns the slot just filled before advancing count, so the first Add yields 0.
		return count++;
	}

	public int[] ToArray()
	{
		var result = new int[count];
		Array.Copy(items, 0, result, 0, count);
		return result;
	}
}
