// Stand-in for CS-Script (not served): thrown when script code does not compile; the message
// lists the compiler errors with their positions.
using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace CSScriptLib;

public sealed class CompilerException : ApplicationException
{
    public CompilerException(string message, IReadOnlyList<Diagnostic> errors = null) : base(message)
    {
        Errors = errors ?? Array.Empty<Diagnostic>();
    }

    public IReadOnlyList<Diagnostic> Errors { get; }
}
