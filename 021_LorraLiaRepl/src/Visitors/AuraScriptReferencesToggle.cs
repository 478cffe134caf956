/*
 * Process-wide mutable switch shared by all scripts, false by default.
 */
namespace LorraLia.Repl.Visitors;

public static class AuraScriptReferencesToggle
{
    public static bool TestNewSystem;
}
