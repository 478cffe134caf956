/*
 * Keeps a growable list of ints in an array that starts at 16 slots and doubles whenever it fills.
 * Add appends a value and reports where it went, the indexer reads stored values, and ToArray
 * copies out only the used part.
 */
using System;

// ==================================================================================
// Suppress warnings
// ==================================================================================
#pragma warning disable RCS1037 // Remove trailing white-space
#pragma warning disable IDE0011 // Add braces
#pragma warning disable IDE0078 // Use pattern matching
#pragma warning disable IDE0044 // Make field readonly
#pragma warning disable IDE0010 // Add missing cases
#pragma warning disable RCS1213 // Remove unused member declaration.
#pragma warning disable RCS1169 // Make field read-only.
#pragma warning disable RCS1216 // Unnecessary unsafe context.

internal sealed class IntList
{
  private int[] items;
  private int    count;
  public int Count => count;
  public int this[int index] => items[index];

  public IntList()
  {
    items = new int[16];
  }

  public int Add(int value)
  {
    if (count == items.Length)
    {
      // Doubling keeps copies rare: the 17th Add grows 16 slots to 32 and the 33rd grows them to
      // 64.
      int[] dest = new int[count * 2];
      System.Array.Copy(items, 0, dest, 0, count);
      items = dest;
    }
    items[count] = value;
    // Returns the slot the value was written to before count moves past it, so the first Add
    // returns 0.
    return count++;
  }

  public int[] ToArray()
  {
    // Sized to count rather than capacity, so spare slots are left out of the copy.
    int[] numArray = new int[count];
    Array.Copy(items, 0, numArray, 0, count);
    return numArray;
  }
}
