/*
 * Disables OpenCL in Emgu CV once, when this module loads, so its image operations take the CPU
 * path.
 */
using Emgu.CV;
using System.Runtime.CompilerServices;
using Emgu.CV.Features2D;
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace LorraLia.Graphics.Properties;

public static class ModuleInitializer
{
    [ModuleInitializer]
    public static void Initialize()
    {
        CvInvoke.UseOpenCL = false;
    }
}
