using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct ValuePair
{
    public int FirstValue;
    public int SecondValue;
}
