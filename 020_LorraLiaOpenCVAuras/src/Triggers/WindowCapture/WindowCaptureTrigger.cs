using System.Drawing;
using System.Threading;
using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.Services;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

/// <summary>
/// The plain capture trigger (debug): it searches nothing and is active while the target region yields an image.
/// </summary>
[AuraEntity(Name = "Window Capture (debug)", Category = "Computer Vision")]
internal sealed class WindowCaptureTrigger : WindowCaptureTriggerBase<DebugWindowCaptureTriggerProperties, WindowCaptureTriggerResult>
{
    public WindowCaptureTrigger(IWindowSelector windowSelector, IWindowImageCapture imageCapture, IComplexPositionModel windowRegion) : base(windowSelector, imageCapture, windowRegion)
    {
    }

    protected override WindowCaptureTriggerResult Detect(Image<Bgr, byte> image, Image<Bgr, byte> output, CancellationToken cancellationToken)
    {
        var captured = image.Width > 0 && image.Height > 0;
        return new WindowCaptureTriggerResult
        {
            ViewportTransforms = ViewportTransformationMatrices.Identity,
            Bounds = captured ? new Rectangle(Point.Empty, image.Size) : null,
            SuccessState = new Annotated<bool?>(captured, $"Captured {image.Size}"),
        };
    }
}
