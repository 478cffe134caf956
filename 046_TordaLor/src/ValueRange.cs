internal struct ValueRange
{
    public int Minimum;
    public int Maximum;
}
