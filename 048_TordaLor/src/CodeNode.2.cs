/// <summary>
/// Holds one node of a binary tree: either a leaf marked by isLeaf with a symbol, or a branch with
/// zero and one children.
/// </summary>
internal sealed class CodeNode
    {
        internal bool isLeaf;
        internal ushort symbol;
        internal CodeNode zeroChild;
        internal CodeNode oneChild;
    }
