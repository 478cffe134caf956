/// <summary>
/// Keeps a growable list of ints that starts with 16 slots and doubles its array when full;
/// TreeNode and NodePair only hold fields and links.
/// </summary>
internal sealed class IntList {

	private int[] items;

	private int count;

	public int Count {
		get {
			return this.count;
		}
	}

	public int this[int index] {
		get {
			return this.items[index];
		}
	}

	public IntList() {
		this.items = new int[16];
	}

	/// <summary>
	/// Returns the slot the value went into: the 17th Add grows 16 slots to 32, stores at index 16
	/// and returns 16.
	/// </summary>
	public int Add(int value) {
		if (this.count == this.items.Length) {
			int[] grown = new int[this.count * 2];
			System.Array.Copy(this.items, 0, grown, 0, this.count);
			this.items = grown;
		}
		this.items[this.count] = value;
		return this.count++;
	}

	/// <summary>
	/// Copies only the first count slots, so spare capacity is left out.
	/// </summary>
	public int[] ToArray() {
		int[] result = new int[this.count];
		System.Array.Copy(this.items, 0, result, 0, this.count);
		return result;
	}
}

internal sealed class TreeNode {

	internal bool flag;

	internal ushort code;

	internal TreeNode left;

	internal TreeNode right;
}

internal sealed class NodePair {

	internal TreeNode first;

	internal TreeNode second;
}
