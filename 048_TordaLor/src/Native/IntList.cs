/*
 * Holds a growable list of ints, a binary tree node with a leaf flag and ushort value, and a pair
 * of node references. The list keeps a backing array and doubles it when full.
 */
using System;

namespace TordaLor.Native
{
    internal sealed class IntList
    {
        private int[] items;

        private int count;

        public int Count => count;

        public int this[int index] => items[index];

        public IntList()
        {
            items = new int[16];
        }

        /// <summary>
        /// Returns the index the value was stored at; a full array of 16 becomes 32 before storing.
        /// </summary>
        public int Add(int value)
        {
            if (count == items.Length)
            {
                int[] array = new int[count * 2];
                Array.Copy(items, 0, array, 0, count);
                items = array;
            }
            items[count] = value;
            return count++;
        }

        /// <summary>
        /// Copies only the first count items, leaving out unused capacity.
        /// </summary>
        public int[] ToArray()
        {
            int[] array = new int[count];
            Array.Copy(items, 0, array, 0, array.Length);
            return array;
        }
    }
    internal sealed class TreeNode
    {
        internal bool IsLeaf;

        internal ushort Value;

        internal TreeNode Left;

        internal TreeNode Right;

        public TreeNode()
        {
        }
    }
    internal sealed class NodePair
    {
        internal TreeNode First;

        internal TreeNode Second;

        public NodePair()
        {
        }
    }
}
