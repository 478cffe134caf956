/*
 * Shared by capture results: optional bounds and a three-state success flag.
 */
using System.Drawing;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

public interface ICaptureTriggerValue
{
    Rectangle? Bounds { get; }
    bool? Success { get; }
}
