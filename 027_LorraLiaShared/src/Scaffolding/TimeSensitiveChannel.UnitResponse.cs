/*
 * Specializes the two-type-parameter time-sensitive channel for handlers that have no real result,
 * fixing the response type to the Reactive Extensions Unit type.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Scaffolding;

public class TimeSensitiveChannel<T> : TimeSensitiveChannel<T, Unit>
{
    /// <summary>
    /// Passes the log, handler and optional name unchanged to the base constructor; handlers still
    /// return Task&lt;Unit&gt;, for example Task.FromResult(Unit.Default).
    /// </summary>
    public TimeSensitiveChannel(IFluentLog log, Func<T, CancellationToken, Task<Unit>> handler, string name = null)
        : base(log, handler, name)
    {
    }
}
