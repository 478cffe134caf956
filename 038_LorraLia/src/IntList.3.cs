/*
 * Appends ints to a backing array that starts with 16 slots and doubles when full; ToArray copies
 * out only the filled prefix.
 */
using System;

internal sealed class IntList
{
	#region Instance Fields
	private int[] items;
	private int count;
	#endregion

	public int Count
	{
		get { return count; }
	}

	public int this[int index]
	{
		get { return items[index]; }
	}

	#region Constructors

	public IntList()
	{
		items = new int[16];
	}
	#endregion

	public int Add(int value)
	{
		if (count == items.Length)
		{
			int[] grown = new int[count * 2];
			Array.Copy(items, 0, grown, 0, count);
			items = grown;
		}
		items[count] = value;
		// Post-increment returns the slot just written, so the first Add returns 0 and the
		// seventeenth returns 16, after growth to 32.
		return count++;
	}

	public int[] ToArray()
	{
		int[] result = new int[count];
		Array.Copy(items, 0, result, 0, count);
		return result;
	}
}
