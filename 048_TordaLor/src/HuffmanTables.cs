/// <summary>
/// Root pair, literal/length and distance trees, that a coded block decodes with.
/// </summary>
internal sealed class HuffmanTables
{
	internal HuffmanNode LiteralRoot;

	internal HuffmanNode DistanceRoot;
}
