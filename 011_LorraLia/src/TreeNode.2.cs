/// <summary>
/// Tree node with Left and Right links, a Marked flag and a ushort Key; its static Transform maps
/// each of eleven specific inputs to a fixed negative number and returns -1 for any other input.
/// </summary>
sealed class TreeNode {
	internal static int Transform(int value) {
		switch (value) {
            case 57:
                return -13;
            case 63:
                return -119;
            case 68:
                return -113;
            case 70:
                return -126;
            case 72:
                return -31;
            case 74:
                return -120;
            case 75:
                return -125;
            case 76:
                return -114;
            case 79:
                return -24;
            case 82:
                return -21;
            case 86:
                return -23;
            default:
                return -1;
		}
	}

	internal TreeNode Left;

	internal TreeNode Right;

	internal bool Marked;

	internal ushort Key;
}
