/*
 * Disposable visitor contract that exposes a script and asynchronously saves against a Roslyn
 * solution.
 */
using System;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;

namespace LorraLia.Repl
{
    public interface IAuraScriptVisitor : IDisposable
    {
        IAuraScript Script { get;  }

        Task SaveToFileSystem(Solution solution);
    }
}
