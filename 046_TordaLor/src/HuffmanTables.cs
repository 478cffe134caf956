/// <summary>
/// Root nodes of the literal/length and distance trees that one block decodes with.
/// </summary>
internal sealed class HuffmanTables
{
    internal HuffmanNode literalRoot;
    internal HuffmanNode distanceRoot;
}
