/*
 * Declares a static class that has no members and adds no behavior.
 */
using System.Windows;

namespace LorraLia.Graphics.Scaffolding;

public static class WellKnownBitmapPalettes
{
}
