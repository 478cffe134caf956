/*
 * Growable list of ints that starts with 16 slots and doubles its backing array whenever an Add
 * finds it full. ToArray copies out only the filled prefix.
 */
#nullable disable
using System;
using System.Runtime.CompilerServices;

internal sealed class IntList
{
  private int[] items;
  private int count = 0;

  public int Count => this.count;

  [IndexerName("Element")]
  public int this[int index] => this.items[index];

  public IntList() => this.items = new int[16];

  public int Add(int i)
  {
    if (this.count == this.items.Length)
    {
      int[] newArray = new int[this.count * 2];
      Array.Copy((Array) this.items, 0, (Array) newArray, 0, this.count);
      this.items = newArray;
    }
    this.items[this.count] = i;
    // Returns the index just written, so the first Add yields 0.
    return this.count++;
  }

  public int[] ToArray()
  {
    int[] destinationArray = new int[this.count];
    Array.Copy((Array) this.items, 0, (Array) destinationArray, 0, this.count);
    return destinationArray;
  }
}
