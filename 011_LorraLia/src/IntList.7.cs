/// <summary>
/// Growable list of ints that starts with sixteen slots, appends values at the end, and copies out
/// only the used part.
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

	/// <summary>
	/// Returns the index the value landed at; a full array doubles first, e.g. sixteen slots become
	/// thirty-two with old values kept.
	/// </summary>
	public int Add(int value)
	{
		if (count == items.Length)
		{
			int[] array = new int[count * 2];
			global::System.Array.Copy(items, 0, array, 0, count);
			items = array;
		}
		items[count] = value;
		return count++;
	}

	public int[] ToArray()
	{
		int[] array = new int[count];
		global::System.Array.Copy(items, 0, array, 0, count);
		return array;
	}
}
