/*
 * Declares a loader contract that adds a WhenLoaded notification stream to IHasLoaded.
 */
using System;
using System.Reactive;
using TordaLor.Common;

namespace LorraLia.Shared.Services;

public interface IModuleLoader : IHasLoaded
{
    IObservable<Unit> WhenLoaded { get; }
}
