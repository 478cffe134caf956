internal struct IndexRange
{
    public int Start;

    public int End;
}
