/*
 * Defines three small helper types: IntList, a growable list of ints; TreeNode, a binary node with
 * a flag, a 16-bit value and two child links; and NodePair, which holds two node references.
 * IntList and TreeNode also each expose a static lookup that maps a small range of ints to fixed
 * negative numbers.
 */
namespace TordaLor.OnTopReplica
{
    sealed class IntList
    {
        int[] items;
        /// <summary>
        /// Number of slots in use; Add keeps it at or below items.Length.
        /// </summary>
        int count;

        public int Count { get { return count; } }

        public int this[int index] { get { return items[index]; } }

        public IntList()
        {
            items = new int[16];
        }

        /// <summary>
        /// Doubles the backing array when it is full (the 17th add grows it from 16 to 32), then
        /// returns the new item's index, which is the count before the increment.
        /// </summary>
        public int Add(int value)
        {
            if (count == items.Length)
            {
                int[] newcodelens = new int[count * 2];
                System.Array.Copy(items, 0, newcodelens, 0, count);
                items = newcodelens;
            }

            items[count] = value;
            return count++;
        }

        /// <summary>
        /// Copies only the first count entries, so an empty list yields a zero-length array.
        /// </summary>
        public int[] ToArray()
        {
            int[] create = new int[count];
            System.Array.Copy(items, 0, create, 0, count);
            return create;
        }

        /// <summary>
        /// Switches on value minus 64; for example, 66 gives case 2 and returns -11, and any value
        /// outside 64 to 73 returns -1.
        /// </summary>
        internal static int GetConstant(int value)
        {
            int p = value;
            switch (p - 64)
            {
                case 2:
                    return -11;
                case 7:
                    return -7;
                case 6:
                    return -4;
                case 9:
                    return -3;
                case 5:
                    return -13;
                case 1:
                    return -8;
                case 3:
                    return -121;
                case 4:
                    return -6;
                case 8:
                    return -12;
                case 0:
                    return -5;
                default:
                    return -1;
            }
        }
    }

    sealed class TreeNode
    {
        internal bool Flag;
        internal ushort Value;
        internal TreeNode Left;
        internal TreeNode Right;

        public TreeNode() { }

        /// <summary>
        /// Uses the same pattern offset by 74; 81 hits case 7, which returns -1, the same result as
        /// unlisted inputs.
        /// </summary>
        internal static int GetConstant(int value)
        {
            int p = value;
            switch (p - 74)
            {
                case 0:
                    return -2;
                case 7:
                    return -1;
                case 1:
                    return -31;
                case 4:
                    return -25;
                case 9:
                    return -30;
                case 3:
                    return -27;
                case 6:
                    return -28;
                default:
                    return -1;
            }
        }
    }

    /// <summary>
    /// Both references stay null until a caller assigns them.
    /// </summary>
    sealed class NodePair
    {
        internal TreeNode First;
        internal TreeNode Second;

        public NodePair() { }
    }
}
