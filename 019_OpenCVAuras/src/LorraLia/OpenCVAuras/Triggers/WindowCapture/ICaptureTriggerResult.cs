/*
 * Adds input and output 8-bit BGR images to a capture value.
 */
using Emgu.CV;
using Emgu.CV.Structure;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

public interface ICaptureTriggerResult : ICaptureTriggerValue
{
    Image<Bgr, byte> InputImage { get; }
    Image<Bgr, byte> OutputImage { get; }
}
