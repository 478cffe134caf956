// Stand-in for Emgu.CV's brute-force descriptor matcher (the package is not served here): OpenCV's
// BFMatcher, which pairs every query descriptor with its nearest train descriptor.
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace Emgu.CV.Features2D;

public class BFMatcher : IDisposable
{
    private readonly OpenCvSharp.BFMatcher matcher;

    /// <param name="crossCheck">Keep only pairs that are each other's nearest descriptor.</param>
    public BFMatcher(DistanceType distanceType, bool crossCheck = false)
    {
        matcher = new OpenCvSharp.BFMatcher((OpenCvSharp.NormTypes)distanceType, crossCheck);
    }

    public void Match(Mat queryDescriptors, Mat trainDescriptors, VectorOfDMatch matches)
    {
        var found = matcher.Match(queryDescriptors.CvMat, trainDescriptors.CvMat);
        matches.SetValues(found.Select(x => new MDMatch
        {
            QueryIdx = x.QueryIdx,
            TrainIdx = x.TrainIdx,
            ImgIdx = x.ImgIdx,
            Distance = x.Distance,
        }).ToArray());
    }

    public void Dispose()
    {
        matcher.Dispose();
    }
}
