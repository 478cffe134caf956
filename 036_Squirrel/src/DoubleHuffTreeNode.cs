// ReSharper disable MemberCanBeInternal
// ReSharper disable StyleCop.SA1600 // Elements must be documented

using System;

internal sealed class DoubleHuffTreeNode {
	internal bool IsLeaf;

	internal ushort Symbol;

	internal DoubleHuffTreeNode Left;

	internal DoubleHuffTreeNode Right;

	public DoubleHuffTreeNode() {
	}
}

internal sealed partial class NodePair {
	internal DoubleHuffTreeNode Left;
	internal DoubleHuffTreeNode Right;

	public NodePair() {
	}
}
