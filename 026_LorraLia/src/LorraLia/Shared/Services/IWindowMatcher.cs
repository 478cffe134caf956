/*
 * Matches windows against either raw match parameters or a match expression, and filters a list
 * down to the windows that match an expression.
 */
using System.Collections.Generic;
using TordaLor.Native;

namespace LorraLia.Shared.Services;

public interface IWindowMatcher
{
    bool IsMatch(IWindowHandle window, WindowMatchParams matchParams);
    
    bool IsMatch(IWindowHandle window, WindowMatchExpression matchExpression);    
    
    IReadOnlyList<IWindowHandle> FindMatches(IReadOnlyList<IWindowHandle> windows, WindowMatchExpression matchExpression);
}
