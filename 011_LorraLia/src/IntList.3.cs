/// <summary>
/// Growable int array where Add appends and returns the new element's index, and ToArray copies out
/// exactly Count elements.
/// </summary>
internal sealed class IntList
{
	private int[] items;

	private int count;

	public int Count
	{
		get
		{
			return count;
		}
	}

	[System.Runtime.CompilerServices.IndexerName("at")]
	public int this[int index]
	{
		get
		{
			return items[index];
		}
	}

	public IntList()
	{
		items = new int[16];
	}

	public int Add(int value)
	{
		// When the array is full, capacity doubles (for example from 16 to 32) and the existing
		// elements are copied across first.
		if (count == items.Length)
		{
			int[] array = new int[count * 2];
			System.Array.Copy(items, 0, array, 0, count);
			items = array;
		}
		items[count] = value;
		return count++;
	}

	public int[] ToArray()
	{
		int[] array = new int[count];
		System.Array.Copy(items, 0, array, 0, count);
		return array;
	}
}
