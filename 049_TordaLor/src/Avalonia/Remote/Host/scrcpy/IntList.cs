/*
 * Keeps a growable int list that doubles its backing array when full, plus binary tree nodes
 * holding a leaf flag and a ushort value, and a holder for a root and a current node.
 */
using System;

namespace Avalonia.Remote.Host.scrcpy
{
    internal sealed class IntList
    {
        private int[] items;
        private int count;

        public int Count => count;

        public int this[int index] => items[index];

        public IntList() => items = new int[16];

        /// <summary>
        /// Returns the slot the value went into. For example, the seventeenth add finds all 16
        /// slots full, copies them into a 32-slot array, and returns 16.
        /// </summary>
        public int Add(int value)
        {
            if (count == items.Length)
            {
                var a = new int[count * 2];
                Array.Copy(items, 0, a, 0, count);
                items = a;
            }

            items[count] = value;
            return count++;
        }

        /// <summary>
        /// Copies only the first count slots, so spare capacity is left out.
        /// </summary>
        public int[] ToArray()
        {
            var a = new int[count];
            Array.Copy(items, 0, a, 0, count);
            return a;
        }
    }

    internal sealed class TreeNode
    {
        internal bool IsLeaf;
        internal ushort Value;
        internal TreeNode Left;
        internal TreeNode Right;
    }

    internal sealed class NodeTree
    {
        internal TreeNode Root;
        internal TreeNode Current;
    }
}
