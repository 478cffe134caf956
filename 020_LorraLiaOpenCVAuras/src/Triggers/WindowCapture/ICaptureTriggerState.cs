/*
 * Input and output images of a capture trigger; both may be null.
 */
using Emgu.CV;
using Emgu.CV.Structure;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

public interface ICaptureTriggerState
{
    Image<Bgr, byte>? InputImage { get; }
    
    Image<Bgr, byte>? OutputImage { get; }
}
