/*
 * Append-only growable list of ints. Add returns each value's position for later reads through the
 * indexer, and ToArray copies out just the filled part.
 */
namespace LorraLia.DefaultAuras
{
    using System;
    internal sealed class IntList
    {
        private int[] items;
        private int count;
        public int Length
        {
            get
            {
                return this.count;
            }
        }
        public int this[int index]
        {
            get
            {
                return this.items[index];
            }
        }
        public IntList()
        {
            this.items = new int[16];
        }
        public int Add(int value)
        {
            // When full, capacity doubles, e.g. 16 to 32, and the old values are copied over. The
            // result is the new value's index: the count before it was incremented.
            if (this.count == this.items.Length)
            {
                int[] grown = new int[this.count * 2];
                global::System.Array.Copy(this.items, 0, grown, 0, this.count);
                this.items = grown;
            }
            this.items[this.count] = value;
            return this.count++;
        }
        public int[] ToArray()
        {
            int[] result = new int[this.count];
            global::System.Array.Copy(this.items, 0, result, 0, this.count);
            return result;
        }
    }
}
