/*
 * Carries a captured window image in BGR byte format to event handlers.
 */
using Emgu.CV;
using Emgu.CV.Structure;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

public sealed record WindowImageCapturedEventArgs
{
    /// <summary>
    /// Settable only during object initialization.
    /// </summary>
    public Image<Bgr, byte> InputImage { get; init; }
}
