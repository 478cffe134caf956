/*
 * Single-method predicate contract that decides whether a given native window handle matches.
 */
using TordaLor.Native;

namespace LorraLia.Shared.Services;

public interface IWindowHandleMatcher
{
    bool IsMatch(IWindowHandle windowHandle);
}
