/*
 * Exposes one process-wide ServiceCollection subclass instance that service registrations can be
 * added to.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Unity;

namespace TordaLor.Blazor.Prism
{
    public sealed class BlazorServiceCollection : ServiceCollection
    {
        /// <summary>
        /// Initialized once, so every read returns the same object.
        /// </summary>
        public static BlazorServiceCollection Instance { get; } = new();
    }
}
