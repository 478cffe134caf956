/*
 * Implements the window-handle matcher interface; IsMatch returns false for every handle.
 */
using TordaLor.Native;

namespace LorraLia.Shared.Services
{
    public sealed class LambdaWindowHandleMatcher : IWindowHandleMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            return false;
        }
    }
}
