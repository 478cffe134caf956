/*
 * Base contract for every scripting API: a readable Name, plus IDisposable cleanup.
 */
using System;

namespace LorraLia.Scripting.Api;

public interface IScriptingApi : IDisposable
{
    public string Name { get; }
}
