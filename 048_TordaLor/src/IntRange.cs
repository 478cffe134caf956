using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct IntRange
{
    public int Minimum;
    public int Maximum;
}
