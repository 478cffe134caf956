// Stand-in for Emgu.CV's MDMatch (the package is not served here): a match between a query descriptor
// and a train descriptor.
namespace Emgu.CV.Structure;

public struct MDMatch
{
    public int QueryIdx;
    public int TrainIdx;
    public int ImgIdx;
    public float Distance;
}
