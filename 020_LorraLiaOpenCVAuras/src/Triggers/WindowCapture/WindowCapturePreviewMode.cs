/*
 * Preview display modes; Default is the zero value.
 */
namespace LorraLia.OpenCVAuras.Triggers.WindowCapture
{
    public enum WindowCapturePreviewMode
    {
        Default,
        
        WithoutDebugData,
        
        WithoutEffects,
        
        FromFile,
    }
}
