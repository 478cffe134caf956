/*
 * Immutable restart request: Reason defaults to empty text, and Delay stays null when unset.
 */
using System;

namespace LorraLia.Scripting.Api
{
    public sealed record ScriptRestartRequest
    {
        public string Reason { get; init; } = string.Empty;

        public TimeSpan? Delay { get; init; }
    }
}
