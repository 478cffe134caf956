/*
 * Accepts every window handle passed to IsMatch without inspecting it.
 */
using PInvoke;

namespace TordaLor.Native;

 internal sealed class MatchAllMatcher : IWindowTrackerMatcher
 {
     public bool IsMatch(IWindowHandle windowHandle)
     {
         return true;
     }
 }
