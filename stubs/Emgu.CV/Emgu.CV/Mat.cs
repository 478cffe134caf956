// Stand-in for Emgu.CV's Mat (the package is not served here): an n-channel matrix kept in an
// OpenCvSharp Mat, with the members LorraLia calls.
using Emgu.CV.CvEnum;

namespace Emgu.CV;

public class Mat : IInputOutputArray, IDisposable
{
    public Mat()
        : this(new OpenCvSharp.Mat())
    {
    }

    public Mat(int rows, int cols, DepthType type, int channels)
        : this(new OpenCvSharp.Mat(rows, cols, OpenCvSharp.MatType.MakeType((int)type, channels)))
    {
    }

    internal Mat(OpenCvSharp.Mat cvMat)
    {
        CvMat = cvMat;
    }

    internal OpenCvSharp.Mat CvMat { get; }

    public int Rows => CvMat.Rows;

    public int Cols => CvMat.Cols;

    public System.Drawing.Size Size => new(CvMat.Cols, CvMat.Rows);

    public int NumberOfChannels => CvMat.Channels();

    public DepthType Depth => (DepthType)CvMat.Depth();

    public bool IsEmpty => CvMat.Empty();

    public IntPtr DataPointer => CvMat.Data;

    /// <summary>
    /// Bytes of pixel data: elements times element size (all channels).
    /// </summary>
    public int DataSize => (int)(CvMat.Total() * CvMat.ElemSize());

    public void ConvertTo(IOutputArray m, DepthType rtype, double alpha = 1, double beta = 0)
    {
        CvMat.ConvertTo(m.GetOutputArray(), OpenCvSharp.MatType.MakeType((int)rtype, NumberOfChannels), alpha, beta);
    }

    /// <summary>
    /// The elements of a single-channel matrix as a [rows, cols] array of its depth's type.
    /// </summary>
    public Array GetData()
    {
        return Depth switch
        {
            DepthType.Cv8U => Read<byte>(),
            DepthType.Cv32S => Read<int>(),
            DepthType.Cv32F => Read<float>(),
            DepthType.Cv64F => Read<double>(),
            _ => throw new NotSupportedException($"Depth {Depth} is not supported")
        };
    }

    /// <summary>
    /// Copies data (row by row, channels interleaved) into the matrix, which must have as many values.
    /// </summary>
    public void SetTo<T>(T[] data) where T : unmanaged
    {
        CvMat.SetArray(data);
    }

    private T[,] Read<T>() where T : unmanaged
    {
        var result = new T[Rows, Cols];
        for (var row = 0; row < Rows; row++)
        {
            for (var col = 0; col < Cols; col++)
            {
                result[row, col] = CvMat.At<T>(row, col);
            }
        }

        return result;
    }

    public OpenCvSharp.InputArray GetInputArray() => CvMat;

    public OpenCvSharp.OutputArray GetOutputArray() => CvMat;

    public OpenCvSharp.InputOutputArray GetInputOutputArray() => CvMat;

    public void Dispose()
    {
        CvMat.Dispose();
    }
}
