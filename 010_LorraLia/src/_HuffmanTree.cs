/// <summary>
/// A growable integer list, plus a weighted binary tree node with left and right children and a
/// holder for two such nodes.
/// </summary>
internal sealed class IntList {
    private int[] items;
    private int count;
    public int Count {
        get {
            return count;
        }
    }
    public int this[int index] {
        get {
            return items[index];
        }
    }
    public IntList() {
        items = new int[16];
    }
    /// <summary>
    /// Returns the index just written; a full array doubles, so 16 slots become 32 on the
    /// seventeenth add.
    /// </summary>
    public int Add(int value) {
        if (count == items.Length) {
            int[] grown = new int[count * 2];
            System.Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }
        items[count] = value;
        return count++;
    }
    public int[] ToArray() {
        int[] result = new int[count];
        System.Array.Copy(items, 0, result, 0, count);
        return result;
    }
}
internal sealed class TreeNode {
    internal bool IsLeaf;
    /// <summary>
    /// A ushort, so weights range from 0 to 65535.
    /// </summary>
    internal ushort Weight;
    internal TreeNode Left;
    internal TreeNode Right;
    public TreeNode() {
    }
}
internal sealed class NodePair {
    internal TreeNode First;
    internal TreeNode Second;
    public NodePair() {
    }
}
