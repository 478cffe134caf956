/*
 * Window tracker matcher that accepts every window handle, ignoring all of its properties.
 */
namespace TordaLor.Native
{
    internal sealed class FindIfNonePreviousMatched : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            return true;
        }
    }
}
