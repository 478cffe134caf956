// Stand-in for Emgu.CV's CvEnum enumerations (the package is not served here): only the members that
// LorraLia uses, with OpenCV's own values so they pass through to OpenCvSharp unchanged.
namespace Emgu.CV.CvEnum;

public enum DepthType
{
    Cv8U = 0,
    Cv8S = 1,
    Cv16U = 2,
    Cv16S = 3,
    Cv32S = 4,
    Cv32F = 5,
    Cv64F = 6,
}

public enum RetrType
{
    External = 0,
}

public enum ChainApproxMethod
{
    ChainApproxSimple = 2,
}

public enum Inter
{
    Linear = 1,
    Area = 3,
}

public enum Warp
{
    Default = 0,
}

public enum BorderType
{
    Constant = 0,
    Transparent = 5,
}

public enum RobustEstimationAlgorithm
{
    Ransac = 8,
}

public enum DistanceType
{
    Hamming = 6,
}

public enum ThresholdType
{
    Binary = 0,
    Otsu = 8,
}

public enum TemplateMatchingType
{
    Sqdiff = 0,
    CcoeffNormed = 5,
}

public enum LineType
{
    EightConnected = 8,
}
