/// <summary>
/// Holds two bounds; the shown code enforces no order between them.
/// </summary>
internal struct IndexRange
{
    public int Minimum;
    public int Maximum;
}
