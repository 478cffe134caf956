/*
 * Produces C# source text from a legacy C# script definition.
 */
using LorraLia.Scripting.Scaffolding;
using LorraLia.Shared.Model;

namespace LorraLia.Scripting.Services;

[System.Obsolete("Legacy scripting system")]
public interface ILegacyScriptGenerationService
{
    string GenerateSourceCode(ILegacyCsharpScript script);
}
