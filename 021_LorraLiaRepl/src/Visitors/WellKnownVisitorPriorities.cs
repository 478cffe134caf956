/*
 * Named priority levels for visitors, spread across the int range with Default at zero.
 */
namespace LorraLia.Repl.Visitors
{
    public static class WellKnownVisitorPriorities
    {
        public const int Lowest = int.MinValue;
        /// <summary>
        /// int.MinValue / 2 is -1073741824, halfway between Lowest and Default.
        /// </summary>
        public const int Low = int.MinValue / 2;
        public const int Default = 0;
        public const int High = int.MaxValue / 2;
        public const int Highest = int.MaxValue;
    }
}
