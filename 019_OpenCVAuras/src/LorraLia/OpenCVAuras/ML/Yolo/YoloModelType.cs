/*
 * Defines YOLO task kinds and label kinds, each member pinned to an explicit integer.
 */
namespace LorraLia.OpenCVAuras.ML.Yolo
{
    public enum YoloModelType
    {
        ObjectDetection = 0,
        Segmentation = 1,
        Classification = 2,
        PoseDetection = 3
    }
    
    public enum YoloLabelKind
    {
        Generic = 0,
        InstanceSeg = 1
    }
}
