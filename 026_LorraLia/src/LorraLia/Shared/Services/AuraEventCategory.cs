/*
 * Event categories, with None as the first member and therefore the enum's default value.
 */
namespace LorraLia.Shared.Services;

public enum AuraEventCategory
{
    None,
    System,
    Aura,
    Script,
    Compiler,
    Communications,
    Inputs,
    Console
}
