/// <summary>
/// Growable list of ints that stores values in an array and doubles the array when it is full.
/// Values can be read by index, and the used part can be copied out.
/// </summary>
internal sealed class IntList
    {
        private int[] items;
        private int count;
        public int Count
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
            if (this.count == this.items.Length)
            {
                // Capacity starts at 16 and doubles to 32, 64 and so on, keeping the existing
                // items in place.
                int[] array = new int[this.count * 2];
                System.Array.Copy(this.items, 0, array, 0, this.count);
                this.items = array;
            }
            this.items[this.count] = value;
            // Returns the slot the value went into, which is the old count, then advances the
            // count.
            return this.count++;
        }
        public int[] ToArray()
        {
            // The new array is exactly Count long, so later adds to the list do not change it.
            int[] array = new int[this.count];
            System.Array.Copy(this.items, 0, array, 0, this.count);
            return array;
        }
    }
