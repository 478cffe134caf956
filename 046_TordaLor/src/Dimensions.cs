internal struct Dimensions
{
    public int Width;

    public int Height;
}
