/*
 * Legacy service that produces source code text for a given C# script.
 */
using LorraLia.Scripting.Scaffolding;

namespace LorraLia.Scripting.Services;

[System.Obsolete("Legacy scripting system")]
public interface IScriptGenerationService
{
    string GenerateSourceCode(ICsharpScript script);
}
