/*
 * Growable int list: a backing array starts at 16 slots, Add appends, and ToArray copies out only
 * the count filled slots.
 */
using System;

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
      int[] numArray = new int[this.count * 2];
      Array.Copy(this.items, 0, numArray, 0, this.count);
      this.items = numArray;
    }
    this.items[this.count] = value;
    // Returns the slot just written, e.g. 0 for the first Add, then increments count.
    return this.count++;
  }

  public int[] ToArray()
  {
    int[] numArray = new int[this.count];
    Array.Copy(this.items, 0, numArray, 0, this.count);
    return numArray;
  }
}
