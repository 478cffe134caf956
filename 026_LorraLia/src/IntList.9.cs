/*
 * A growable int list that doubles its backing array when full, plus two node classes that hold
 * only fields.
 */
using System;

internal sealed class IntList
{
  private int[] items;
  private int count;

  public IntList() => this.items = new int[16];

  public int Count => this.count;

  public int this[int index] => this.items[index];

  public int Add(int value)
  {
    if (this.count == this.items.Length)
    {
      // Capacity doubles, from 16 to 32 to 64, and count is never zero here because the array
      // starts with 16 slots.
      int[] destinationArray = new int[this.count * 2];
      Array.Copy(this.items, 0, destinationArray, 0, this.count);
      this.items = destinationArray;
    }
    this.items[this.count] = value;
    // Returns the index the value was stored at, read before the increment.
    return this.count++;
  }

  public int[] ToArray()
  {
    int[] destinationArray = new int[this.count];
    Array.Copy(this.items, 0, destinationArray, 0, this.count);
    return destinationArray;
  }
}

internal sealed class NodePair
{
  internal TreeNode First;
  internal TreeNode Second;
}

internal sealed class TreeNode
{
  internal bool Flag;
  internal ushort Level;
  internal TreeNode Left;
  internal TreeNode Right;
}
