using System;

namespace LorraLia.Loader
{
    /// <summary>
    /// Growable int buffer. Starts at 16 slots and doubles when full, so 16 adds fit before the
    /// first copy and the 17th grows it to 32.
    /// </summary>
    internal sealed class IntList
    {
        private int[] array;
        private int count;
        public int Count
        {
            get
            {
                return this.count;
            }
        }

        [System.Runtime.CompilerServices.IndexerName("Item")]
        public int this[int index]
        {
            get
            {
                // Reads the backing array directly, so an index at or past Count but below
                // capacity returns a stale or zero slot instead of throwing.
                return this.array[index];
            }
        }

        public IntList()
        {
            array = new int[16];
        }

        public int Add(int value)
        {
            if (count == array.Length)
            {
                int[] destinationArray = new int[count * 2];
                Array.Copy(array, 0, destinationArray, 0, count);
                array = destinationArray;
            }
            array[count] = value;
            // Returns the position the value was stored at, then advances the count.
            return count++;
        }

        public int[] ToArray()
        {
            int[] array = new int[count];
            Array.Copy(this.array, 0, array, 0, count);
            return array;
        }
    }
}
