/*
 * Append-only int list whose backing array starts at 16 slots and doubles when full; ToArray
 * copies out only the first Count values.
 */
using System;

internal sealed class IntList
{
  private int[] items;
  private int count;

  public int Count => this.count;

  public int this[int index] => this.items[index];

  public IntList() => this.items = new int[16 /*0x10*/];

  public int Add(int value)
  {
    if (this.count == this.items.Length)
    {
      // Doubling keeps Add amortized constant time: the 17th Add grows 16 slots to 32.
      int[] destinationArray = new int[this.count * 2];
      Array.Copy(this.items, 0, destinationArray, 0, this.count);
      this.items = destinationArray;
    }
    this.items[this.count] = value;
    return this.count++;
  }

  public int[] ToArray()
  {
    int[] destinationArray = new int[this.count];
    Array.Copy(this.items, 0, destinationArray, 0, this.count);
    return destinationArray;
  }
}
