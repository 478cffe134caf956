/*
 * Exposes a window filter and registers ignore filters, each returning a disposable.
 */
using System;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Services;

public interface IWindowListFilterProvider : IDisposableReactiveObject
{
    IWindowListFilter Filter { get; }

    IDisposable AddIgnoreFilter(IWindowListFilter filter);
}
