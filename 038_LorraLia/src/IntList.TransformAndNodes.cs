/*
 * Keeps a growable list of ints in an array that doubles when full, maps an int to a fixed result
 * through a switch, and defines plain holder types for binary-tree nodes and pairs of them. The
 * count marks how many leading array slots are in use.
 */
using System.Runtime.CompilerServices;
using System;

internal sealed class IntList
{
    private int[] items;
    private int count;
    public int Count
    {
        get
        {
            return this.count;
        }
    }
    public int this[int index]
    {
        get
        {
            return this.items[index];
        }
    }
    public IntList()
    {
        // Starting at sixteen slots means doubling count never gives a zero-length array.
        this.items = new int[16];
    }
    /// <summary>
    /// Returns the index the value went to; the seventeenth Add first copies sixteen values into a
    /// new 32-slot array.
    /// </summary>
    public int Add(int value)
    {
        if (this.count == this.items.Length)
        {
            int[] array = new int[this.count * 2];
            Array.Copy(this.items, 0, array, 0, this.count);
            this.items = array;
        }
        this.items[this.count] = value;
        return this.count++;
    }
    public int[] ToArray()
    {
        // Copies only the used slots, so later Adds don't change the returned array.
        int[] array = new int[this.count];
        Array.Copy(this.items, 0, array, 0, this.count);
        return array;
    }
    internal static int Transform(int value)
    {
        // A fixed offset is subtracted first, so value 54 selects case 0 and value 67 case 13;
        // anything else takes default.
        switch (value - (unchecked(-(-432)) >> 3))
        {
            case 9:
                return unchecked(~(962001545 ^ 472702602) - -628761599);
            case 7:
                return unchecked(-(184291675 ^ 184291707)) >> 3;
            case 12:
                return unchecked((736153876 >> 2) + -690916624 - -506878141);
            case 1:
                return unchecked((770148578 + 79174037 ^ -326684730) + 568816192);
            case 0:
                return unchecked(~-73079399 + -73079525);
            case 13:
                return unchecked(-(-553301171) - 553301172);
            case 3:
                return unchecked((~((-357767430 << 1) + 551025606) << 1) - 329018624);
            case 5:
                return unchecked(-137674132 - 176444803 - -314103575) >> 7;
            case 11:
                return unchecked(-(-(99241592)) - 99241601);
            case 8:
                return ~-440503150 ^ -440503147;
            case 10:
                return unchecked(-(-685391493) - 685391505);
            case 6:
                return ~(unchecked(579718302 - 509659689 + -70058149) >> 2);
            case 2:
                return ~3935 >> 5;
            default:
                return unchecked((730946169 + -114732521 >> 3) - 77026707);
        }
    }
}
internal sealed class Node
{
    /// <summary>
    /// Left and Right link child nodes.
    /// </summary>
    internal bool IsLeaf;
    internal ushort Code;
    internal Node Left;
    internal Node Right;
}
internal sealed class NodePair
{
    internal Node First;
    internal Node Second;
}
