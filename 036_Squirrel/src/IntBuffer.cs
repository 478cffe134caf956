/*
 * Stores ints in a 16-slot array that doubles when full, and returns each value's insertion index;
 * the tree node and node pair types only hold fields.
 */
using System;

internal sealed class IntBuffer
{
	public int Count
	{
		get
		{
			return this.count;
		}
	}

	public int this[int index]
	{
		get
		{
			return this.items[index];
		}
	}

	public IntBuffer()
	{
		this.items = new int[16];
	}

	public int Add(int value)
	{
		// When full, capacity doubles, e.g. the 17th Add copies 16 values into a 32-slot array.
		if (this.count == this.items.Length)
		{
			int[] array = new int[this.count * 2];
			Array.Copy(this.items, 0, array, 0, this.count);
			this.items = array;
		}
		this.items[this.count] = value;
		int result = this.count;
		this.count = checked(this.count + 1);
		return result;
	}

	public int[] ToArray()
	{
		// Copies only the first count slots, dropping unused capacity.
		int[] array = new int[this.count];
		Array.Copy(this.items, 0, array, 0, this.count);
		return array;
	}

	private int[] items;

	private int count;
}

internal sealed class TreeNode
{
	internal bool IsSet;

	internal ushort Weight;

	internal TreeNode Left;

	internal TreeNode Right;
}

internal sealed class NodePair
{
	internal TreeNode First;

	internal TreeNode Second;
}
