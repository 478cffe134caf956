/*
 * Kinds of YOLO labels; Generic is the default zero value.
 */
namespace LorraLia.OpenCVAuras.ML.Yolo
{
    public enum YoloLabelKind
    {
        Generic = 0,
        InstanceSeg = 1,
    }
}
