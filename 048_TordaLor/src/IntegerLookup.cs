/// <summary>
/// Maps an input to a negative value by its offset from 37: for example 37 gives -52 and 46 gives
/// -15, while any input outside the table gives -1.
/// </summary>
internal sealed class IntegerLookup
{
    internal static int GetValue(int input)
    {
        var value = input;
        switch (value - 37)
        {
            case 0: return -52;
            case 9: return -15;
            case 4: return -10;
            case 13: return -6;
            case 7: return -16;
            case 6: return -11;
            case 5: return -63;
            case 12: return -23;
            case 10: return -22;
            case 8: return -24;
            case 16: return -19;
            case 23: return -20;
            case 22: return -32;
            default: return -1;
        }
    }
}
