/*
 * Declares a static class that has no members and adds no behavior.
 */
using System.Drawing;
using System.Numerics;
using LorraLia.Graphics.ImageEffects;

namespace LorraLia.Graphics.Scaffolding;

public static class ResizeImageMethodExtensions
{
}
