/*
 * Growable int array: Add appends a value and returns its position, and ToArray copies out only
 * the filled part.
 */
using System;

#nullable disable
internal sealed class IntList
{
  private int[] items;
  private int count;

  public int Count => this.count;

  public int this[int index] => this.items[index];

  public IntList() => this.items = new int[16];

  public int Add(int value)
  {
    // When the array is full, capacity doubles (for example from 16 to 32) and the old values are
    // copied over.
    if (this.count == this.items.Length)
    {
      int[] numArray = new int[this.count * 2];
      Array.Copy(this.items, 0, numArray, 0, this.count);
      this.items = numArray;
    }
    this.items[this.count] = value;
    return this.count++;
  }

  public int[] ToArray()
  {
    int[] numArray = new int[this.count];
    Array.Copy(this.items, 0, numArray, 0, this.count);
    return numArray;
  }
}
