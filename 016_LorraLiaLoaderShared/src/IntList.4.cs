/// <summary>
/// Growable int list. Add writes the next slot and returns its index, doubling a full backing
/// array: the 17th Add grows 16 slots to 32 and returns 16. ToArray copies exactly Count items into
/// a new array.
/// </summary>
sealed class IntList
{
  int[] items;
  int count;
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
      int[] a = new int[this.count * 2];
      System.Array.Copy(this.items, 0, a, 0, this.count);
      this.items = a;
    }
    this.items[this.count] = value;
    return this.count++;
  }
  public int[] ToArray()
  {
    int[] a = new int[this.count];
    System.Array.Copy(this.items, 0, a, 0, this.count);
    return a;
  }
}
