/*
 * Combines several window filters into one that accepts a window when at least one of them accepts
 * it.
 */
using System.Linq;
using TordaLor.Native;

namespace LorraLia.Shared.Services;

public sealed class ComplexWindowListFilter : IWindowListFilter
{
    private readonly IWindowListFilter[] filters;

    public ComplexWindowListFilter(params IWindowListFilter[] filters)
    {
        this.filters = filters;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Stops at the first filter that matches; with no filters it returns false.
        return filters.Any(x => x.IsMatch(windowHandle));
    }
}
