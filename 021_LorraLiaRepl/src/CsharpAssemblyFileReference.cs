/*
 * Immutable value holding an assembly reference's identifier, hint path and optional private flag;
 * equality compares all three.
 */
namespace LorraLia.Repl;

public readonly record struct CsharpAssemblyFileReference(
    string Id,
    string HintPath,
    bool? Private);
