internal struct IndexPair
{
	public int FirstValue;

	public int SecondValue;
}
