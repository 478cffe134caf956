/*
 * A growable int list that doubles its array when full, plus two plain holders: a node with a mark
 * flag, a weight and left/right links, and a pair of node references.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


internal sealed class IntList {
	private int[] items;
	private int count;

	public int Count {get{return this.count;} }

	[IndexerName("i")]
	  public int this[int index] {get{return this.items[index];} }

	public IntList() {
		this.items = new int[16];
	}

	public int Add(int value) {
		if (this.count == this.items.Length) {
			// Doubling from the initial 16 gives 32, then 64.
			int[] grown = new int[this.count * 2];
			System.Array.Copy(this.items, 0, grown, 0, this.count);
			this.items = grown;
		}
		this.items[this.count] = value;
		// Returns the slot index the value was stored at, before counting it.
		return this.count++;
	}
	public int[] ToArray() {
		// Copies only the filled slots, not the spare capacity.
		int[] result = new int[this.count];
		System.Array.Copy(this.items, 0, result, 0, this.count);
		return result;
	}
}
internal sealed class Node {
	internal bool Marked;
	internal ushort Weight;
	internal Node Left;	internal Node Right;
	public Node() {
	}
}
internal sealed class NodePair {
	internal Node First;
	internal Node Second;
	public NodePair() {
	}
}
