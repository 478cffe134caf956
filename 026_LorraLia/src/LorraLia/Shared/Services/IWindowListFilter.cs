/*
 * Predicate contract testing whether a single window handle matches a filter.
 */
using TordaLor.Native;

namespace LorraLia.Shared.Services;

public interface IWindowListFilter
{
    bool IsMatch(IWindowHandle windowHandle);
}
