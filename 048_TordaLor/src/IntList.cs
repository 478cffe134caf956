/*
 * Growable int list that starts with 16 slots and doubles its array when full.
 */
using System;

internal sealed class IntList
{
	private int[] items;

	private int count;

	public int Count => count;

	public int this[int index] => items[index];

	public IntList()
	{
		items = new int[16];
	}

	/// <summary>
	/// Returns the stored index; e.g. the 17th Add copies 16 items into a 32-slot array and returns
	/// 16.
	/// </summary>
	public int Add(int value)
	{
		if (count == items.Length)
		{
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
