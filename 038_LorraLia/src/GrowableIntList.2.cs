/*
 * Append-only int list: an array starting at 16 slots doubles when full, and ToArray copies out
 * only the first count values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

internal sealed class GrowableIntList {
  private int[] items;

  private int count;

  public int Count {
    get {
      return count;
    }
  }

  public int this[int index] {
    get {
      return items[index];
    }
  }

  public GrowableIntList() {
    items = new int[16];
  }

  public int Add(int value) {
    if (count == items.Length) {
      int[] grown = new int[count * 2];
      global::System.Array.Copy(items, 0, grown, 0, count);
      items = grown;
    }
    items[count] = value;
    // Returns the slot the value went into, then advances count; the first Add returns 0.
    return count++;
  }

  public int[] ToArray() {
    int[] result = new int[count];
    global::System.Array.Copy(items, 0, result, 0, count);
    return result;
  }
}
