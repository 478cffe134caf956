/*
 * Extends the capture value with getter-only input and output Emgu CV images in BGR byte format.
 */
using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

public interface ICaptureTriggerResult : ICaptureTriggerValue
{
    Image<Bgr, byte> InputImage { get; }
    Image<Bgr, byte> OutputImage { get; }
}
