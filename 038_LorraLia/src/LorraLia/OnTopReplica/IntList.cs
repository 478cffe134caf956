/*
 * Growable list of ints. Add appends values into a backing array that starts with 16 slots and
 * doubles when it is full. ToArray copies out only the filled part.
 */
using System;
using System.Runtime.CompilerServices;
using log4net;
using TordaLor.Native;
using Size = System.Drawing.Size;

namespace LorraLia.OnTopReplica
{
    internal sealed class IntList
    {
        private int[] items;
        private int count;

        public int Count
        {
            get
            {
                return count;
            }
        }

        public int this[int index]
        {
            get
            {
                return items[index];
            }
        }

        public IntList()
        {
            items = new int[16];
        }

        public int Add(int value)
        {
            if (count == items.Length)
            {
                // The new capacity doubles, so 16 becomes 32. Count is at least 16 here, so the
                // new array is always larger.
                int[] grown  = new int[count * 2];
                System.Array.Copy(items, 0, grown, 0, count);
                items = grown;
            }
            items[count] = value;
            // Returns the slot just written (0 for the first value) and then increments count.
            return count++;
        }

        public int[] ToArray()
        {
            int[] result = new int[count];
            System.Array.Copy(items, 0, result, 0, count);
            return result;
        }

    }
}
