/*
 * Declares a static class that has no members and adds no behavior.
 */
namespace LorraLia.Graphics.Scaffolding;

public static class ColorExtensions
{
}
