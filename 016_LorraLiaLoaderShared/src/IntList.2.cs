using System;

/// <summary>
/// Growable list of integers.
/// </summary>
internal sealed class IntList
{
	/// <summary>
	/// The stored values.
	/// </summary>
	private int[] items;
	/// <summary>
	/// Number of items in the collection.
	/// </summary>
	private int count;

	/// <summary>
	/// Gets number of items in the list.
	/// </summary>
	public int Count 
	{
		get{return count;}
	}

	/// <summary>
	/// Gets the value at the specified index.
	/// </summary>
	public int this[int index] 
	{
		// Indexes the backing array, not count, so an index at or past Count but below capacity
		// returns stale or zero values without throwing.
		get{return items[index];}
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="IntList" /> class.
	/// </summary>
	public IntList()
	{
		items = new int[16];
	}

	/// <summary>
	/// Adds a item to the collection.
	/// </summary>
	/// <param name="item">The item to be added.</param>
	/// <returns>The index of the newly added item.</returns>
	public int Add(int item)
	{
		// if we have reached the maximum amount of items allowed 
		// for this list, we will have to double the size of items.
		if (count == items.Length)
		{
			// Doubling keeps Add amortized constant time: capacity runs 16, 32, 64, so 100 adds
			// cost four copies. Capacity starts at 16, so doubling never meets a zero length.
			int[] indices = new int[count*2];
			Array.Copy(items, 0, indices, 0, count);
			items = indices;
		}
		items[count] = item;
		// Post-increment returns the slot just written, so the first Add yields 0.
		return count++;
	}

	/// <summary>
	/// Trims the excess empty cells from the stored values.
	/// </summary>
	/// <returns>The shortened list of values.</returns>
	/// <remarks>Use this function if you want to get a clean
	/// zero-indexed list of values.</remarks>
	public int[] ToArray()
	{
		// Returns a fresh copy, so later Adds never change an array already handed out; an empty
		// list gives a zero-length array.
		int[] returnArray = new int[count];
		Array.Copy(items, 0, returnArray, 0, count);
		return returnArray;
	}
}
