/// <summary>
/// Keeps a growable list of ints that starts with room for 16 and doubles its backing array
/// whenever it fills.
/// </summary>
internal sealed class IntList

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

int[] grown = new int[this.count * 2];

System.Array.Copy(this.items, 0, grown, 0, this.count);

this.items = grown;

}

this.items[this.count] = value;

// Returns the index the value was stored at, then advances the count.
return this.count++;

}

public int[] ToArray()
{

// Copies only the filled slots, so spare capacity is left out.
int[] result = new int[this.count];

System.Array.Copy(this.items, 0, result, 0, this.count);

return result;

}

}
