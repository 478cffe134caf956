/*
 * Lists three preview modes; Default is first, so it is the zero value.
 */
namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

public enum WindowCapturePreviewMode
{
    Default,
    WithoutDebugData,
    WithoutEffects
}
