/// <summary>
/// A plain pair of ints. Nothing here enforces that Min does not exceed Max.
/// </summary>
internal struct IntRange
{
	public int Min;

	public int Max;
}
