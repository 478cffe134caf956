/*
 * Base capture value, holding a nullable success flag and a nullable bounding rectangle.
 */
using System.Drawing;
using System.Runtime.CompilerServices;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

public interface ICaptureTriggerValue
{
    public bool? Success { get; }
    public Rectangle? Bounds { get; }
}
