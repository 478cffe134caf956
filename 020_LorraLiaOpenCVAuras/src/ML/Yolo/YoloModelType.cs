/*
 * Task a YOLO model performs; Unknown is the zero default.
 */
namespace LorraLia.OpenCVAuras.ML.Yolo
{
    public enum YoloModelType
    {
        Unknown = 0,
        ObjectDetection = 1,
        Segmentation = 2,
        Classification = 3,
        PoseDetection = 4
    }
}
