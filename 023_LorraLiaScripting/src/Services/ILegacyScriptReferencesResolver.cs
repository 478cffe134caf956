/*
 * Adds observable lists of well-known namespaces and types for legacy scripts to C# reference
 * resolution.
 */
using DynamicData;
using LorraLia.Repl.Services;

namespace LorraLia.Scripting.Services;

[System.Obsolete("Legacy scripting system")]
public interface ILegacyScriptReferencesResolver : ICsharpReferencesResolver
{
    IObservableList<string> WellKnownNamespaces { get; }

    IObservableList<System.Type> WellKnownTypes { get; }
}
