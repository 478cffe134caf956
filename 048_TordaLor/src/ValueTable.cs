/// <summary>
/// Maps the inputs 86, 87, 89, 90, 92, 93, 95 and 96 to fixed negative codes using offsets from 86.
/// For example, 90 returns -50025. Any other input returns -1.
/// </summary>
internal sealed class ValueTable
{
    internal static int Lookup(int value)
    {
        switch (value - 86)
        {
            case 0:
                return -23;
            case 1:
                return -27;
            case 6:
                return -59;
            case 7:
                return -20;
            case 4:
                return -50025;
            case 9:
                return -54;
            case 3:
                return -58;
            case 10:
                return -52;
            default:
                return -1;
        }
    }
}
