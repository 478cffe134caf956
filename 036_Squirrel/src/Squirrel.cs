// ReSharper disable MemberCanBeInternal
// ReSharper disable StyleCop.SA1600 // Elements must be documented

using System;

internal sealed class IntList {
	int [] data;
	int count;

	public IntList() {
		data = new int [16];
	}

	public int Count {
		get { return this.count; }
	}

	/// <summary>
	/// Does not check against Count, so indexes between Count and capacity return stale or zero
	/// values.
	/// </summary>
	public int this [int index] {
		get { return this.data [index]; }
	}

	/// <summary>
	/// Doubles capacity when full (16, 32, 64...), so appends are amortized constant time; returns
	/// the index the item was stored at.
	/// </summary>
	public int Add(int item) {
		if (count == data.Length) {
			int [] ndata = new int [count * 2];
			Array.Copy(data, 0, ndata, 0, count);
			data = ndata;
		}
		this.data [count] = item;
		return count++;
	}

	/// <summary>
	/// Copies only the first Count items, never the spare capacity.
	/// </summary>
	public int [] ToArray() {
		int [] res = new int [count];
		Array.Copy(data, 0, res, 0, count);
		return res;
	}
}

internal sealed class DoubleHuffTreeNode {
	internal bool IsLeaf;

	internal ushort Symbol;

	internal DoubleHuffTreeNode Left;

	internal DoubleHuffTreeNode Right;

	public DoubleHuffTreeNode() {
	}
}

internal sealed class NodePair {
	internal DoubleHuffTreeNode Left;
	internal DoubleHuffTreeNode Right;

	public NodePair() {
	}
}
