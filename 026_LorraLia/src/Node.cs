/// <summary>
/// Plain data holders: a node with a flag, a rank and two node links, and a pair of nodes.
/// </summary>
sealed class Node {
	internal bool Flag;
	internal ushort Rank;
	internal Node Left;
	internal Node Right;
}

sealed class NodePair {
	internal Node First;
	internal Node Second;
}
