/*
 * Declares a static class that has no members and adds no behavior.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Pfim;
using TordaLor.Scaffolding;

namespace LorraLia.Graphics.Scaffolding;

public static class PfimExtensions
{
}
