internal struct Range
{
    public int Low;
    public int High;
}
