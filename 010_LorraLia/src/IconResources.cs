/*
 * Provides a growable list of ints backed by an array that doubles when full, a binary tree node
 * with a mark flag and a 16-bit value, and a pair of node references.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class IntList
{
	
	private int[] items;

	
	private int count;

	
	public int Count
	{
		
		get
		{
			return this.count;
		}
	}

	[IndexerName("Item")]
	
	public int this[int index]
	{
		
		get
		{
			return this.items[index];
		}
	}

	
	
	public IntList()
	{
		this.items = new int[16];
	}

	
	
	public int Add(int value)
	{
		if (this.count == this.items.Length)
		{
			// Capacity doubles from the initial 16, giving 16, 32, 64 and so on; only the first
			// count slots are copied over.
			int[] destinationArray = new int[this.count * 2];
			Array.Copy(this.items, 0, destinationArray, 0, this.count);
			this.items = destinationArray;
		}
		this.items[this.count] = value;
		// Returns the index the value was stored at, then increments count.
		return this.count++;
	}

	
	
	public int[] ToArray()
	{
		int[] array = new int[this.count];
		Array.Copy(this.items, 0, array, 0, this.count);
		return array;
	}
}

internal sealed class TreeNode
{
	
	internal bool Marked;

	
	internal ushort Value;

	
	internal TreeNode Left;

	
	internal TreeNode Right;
}

internal sealed class NodePair
{
	
	internal TreeNode First;

	
	internal TreeNode Second;
}
