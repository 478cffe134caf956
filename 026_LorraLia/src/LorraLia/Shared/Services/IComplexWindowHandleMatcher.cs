/*
 * Combines window matchers; each Add returns a disposable for that matcher.
 */
using System;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Services;

public interface IComplexWindowHandleMatcher : IDisposableReactiveObject
{
    IWindowHandleMatcher Matcher { get; }

    IDisposable Add(IWindowHandleMatcher matcher);
}
