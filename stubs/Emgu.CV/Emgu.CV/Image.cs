// Stand-in for Emgu.CV's Image<TColor, TDepth> (the package is not served here): an image whose pixels
// are kept in an OpenCvSharp Mat. A region of interest (ROI) limits every operation to that region, as
// the callers expect.
using System.Drawing;
using Emgu.CV.Structure;

namespace Emgu.CV;

public class Image<TColor, TDepth> : IInputOutputArray, IDisposable
    where TColor : struct, IColor
    where TDepth : new()
{
    private readonly OpenCvSharp.Mat cvMat;
    private OpenCvSharp.Mat roiMat;
    private Rectangle roi = Rectangle.Empty;

    /// <summary>
    /// A new image with all pixels zero.
    /// </summary>
    public Image(int width, int height)
        : this(new OpenCvSharp.Mat(height, width, CvType, OpenCvSharp.Scalar.All(0)))
    {
    }

    public Image(Size size)
        : this(size.Width, size.Height)
    {
    }

    /// <summary>
    /// Wraps pixel data that the caller owns (rows stride bytes apart); nothing is copied.
    /// </summary>
    public Image(int width, int height, int stride, IntPtr scan0)
        : this(OpenCvSharp.Mat.FromPixelData(height, width, CvType, scan0, stride))
    {
    }

    private Image(OpenCvSharp.Mat cvMat)
    {
        this.cvMat = cvMat;
    }

    internal static OpenCvSharp.MatType CvType => OpenCvSharp.MatType.MakeType(CvDepth, new TColor().Dimension);

    private static int CvDepth => Type.GetTypeCode(typeof(TDepth)) switch
    {
        TypeCode.Byte => OpenCvSharp.MatType.CV_8U,
        TypeCode.SByte => OpenCvSharp.MatType.CV_8S,
        TypeCode.UInt16 => OpenCvSharp.MatType.CV_16U,
        TypeCode.Int16 => OpenCvSharp.MatType.CV_16S,
        TypeCode.Int32 => OpenCvSharp.MatType.CV_32S,
        TypeCode.Single => OpenCvSharp.MatType.CV_32F,
        TypeCode.Double => OpenCvSharp.MatType.CV_64F,
        _ => throw new NotSupportedException($"Depth {typeof(TDepth)} is not supported")
    };

    /// <summary>
    /// The pixels in the ROI, or the whole image when no ROI is set.
    /// </summary>
    internal OpenCvSharp.Mat CvView => roiMat ?? cvMat;

    /// <summary>
    /// Rectangle.Empty when no ROI is set; setting Rectangle.Empty clears it.
    /// </summary>
    public Rectangle ROI
    {
        get => roi;
        set
        {
            roiMat?.Dispose();
            roiMat = value.IsEmpty ? null : cvMat.SubMat(new OpenCvSharp.Rect(value.X, value.Y, value.Width, value.Height));
            roi = value;
        }
    }

    public int Width => CvView.Cols;

    public int Height => CvView.Rows;

    public int Cols => CvView.Cols;

    public int Rows => CvView.Rows;

    public Size Size => new(Width, Height);

    public int NumberOfChannels => CvView.Channels();

    public TColor this[int row, int col]
    {
        get
        {
            var values = new double[4];
            var pixel = CvView.Ptr(row, col);
            var color = new TColor();
            for (var channel = 0; channel < color.Dimension; channel++)
            {
                values[channel] = ReadChannel(pixel, channel);
            }

            color.MCvScalar = new MCvScalar(values[0], values[1], values[2], values[3]);
            return color;
        }
        set
        {
            var scalar = value.MCvScalar;
            var values = new[] { scalar.V0, scalar.V1, scalar.V2, scalar.V3 };
            var pixel = CvView.Ptr(row, col);
            for (var channel = 0; channel < value.Dimension; channel++)
            {
                WriteChannel(pixel, channel, values[channel]);
            }
        }
    }

    /// <summary>
    /// The mean colour of the pixels (in the ROI when set).
    /// </summary>
    public TColor GetAverage()
    {
        var mean = OpenCvSharp.Cv2.Mean(CvView);
        return new TColor { MCvScalar = new MCvScalar(mean.Val0, mean.Val1, mean.Val2, mean.Val3) };
    }

    /// <summary>
    /// A copy scaled by the factor in both directions.
    /// </summary>
    public Image<TColor, TDepth> Resize(double scale, CvEnum.Inter interpolationType)
    {
        var result = new Image<TColor, TDepth>(Math.Max(1, (int)(Width * scale)), Math.Max(1, (int)(Height * scale)));
        OpenCvSharp.Cv2.Resize(CvView, result.CvView, new OpenCvSharp.Size(result.Width, result.Height), 0, 0, (OpenCvSharp.InterpolationFlags)interpolationType);
        return result;
    }

    /// <summary>
    /// The pixel bytes (of the ROI when set), row after row without padding, channels interleaved.
    /// </summary>
    public byte[] Bytes
    {
        get
        {
            using var continuous = CvView.Clone();
            var bytes = new byte[continuous.Total() * continuous.ElemSize()];
            System.Runtime.InteropServices.Marshal.Copy(continuous.Data, bytes, 0, bytes.Length);
            return bytes;
        }
    }

    public void SetValue(TColor color)
    {
        CvView.SetTo(color.MCvScalar.ToScalar());
    }

    public void SetValue(double value)
    {
        CvView.SetTo(OpenCvSharp.Scalar.All(value));
    }

    /// <summary>
    /// Sets only the pixels where mask is non-zero.
    /// </summary>
    public void SetValue(TColor color, Image<Gray, byte> mask)
    {
        CvView.SetTo(color.MCvScalar.ToScalar(), mask.CvView);
    }

    public void SetZero()
    {
        SetValue(0);
    }

    /// <summary>
    /// Copies these pixels into the destination (its ROI when set), which must be of the same size.
    /// </summary>
    public void CopyTo(Image<TColor, TDepth> destination)
    {
        CvView.CopyTo(destination.CvView);
    }

    /// <summary>
    /// Copies these pixels into the destination (its ROI when set), only where mask is non-zero; a null
    /// mask copies every pixel.
    /// </summary>
    public void Copy(Image<TColor, TDepth> destination, Image<Gray, byte> mask)
    {
        if (mask == null)
        {
            CvView.CopyTo(destination.CvView);
        }
        else
        {
            CvView.CopyTo(destination.CvView, mask.CvView);
        }
    }

    public Image<TColor, TDepth> Clone()
    {
        return new Image<TColor, TDepth>(CvView.Clone());
    }

    public Image<TColor, TDepth> CopyBlank()
    {
        return new Image<TColor, TDepth>(Width, Height);
    }

    /// <summary>
    /// A copy in another colour (gray, BGR or BGRA) and depth; values are converted, not rescaled.
    /// </summary>
    public Image<TOtherColor, TOtherDepth> Convert<TOtherColor, TOtherDepth>()
        where TOtherColor : struct, IColor
        where TOtherDepth : new()
    {
        var result = new Image<TOtherColor, TOtherDepth>(Width, Height);
        var sourceChannels = new TColor().Dimension;
        var targetChannels = new TOtherColor().Dimension;
        using var colored = new OpenCvSharp.Mat();
        if (sourceChannels == targetChannels)
        {
            CvView.CopyTo(colored);
        }
        else
        {
            OpenCvSharp.Cv2.CvtColor(CvView, colored, (sourceChannels, targetChannels) switch
            {
                (1, 3) => OpenCvSharp.ColorConversionCodes.GRAY2BGR,
                (1, 4) => OpenCvSharp.ColorConversionCodes.GRAY2BGRA,
                (3, 1) => OpenCvSharp.ColorConversionCodes.BGR2GRAY,
                (3, 4) => OpenCvSharp.ColorConversionCodes.BGR2BGRA,
                (4, 1) => OpenCvSharp.ColorConversionCodes.BGRA2GRAY,
                (4, 3) => OpenCvSharp.ColorConversionCodes.BGRA2BGR,
                _ => throw new NotSupportedException($"Conversion from {typeof(TColor)} to {typeof(TOtherColor)} is not supported")
            });
        }

        colored.ConvertTo(result.CvView, Image<TOtherColor, TOtherDepth>.CvType);
        return result;
    }

    public void DrawPolyline(Point[] pts, bool isClosed, TColor color, int thickness = 1)
    {
        var points = pts.Select(x => new OpenCvSharp.Point(x.X, x.Y));
        OpenCvSharp.Cv2.Polylines(CvView, new[] { points }, isClosed, color.MCvScalar.ToScalar(), thickness);
    }

    private unsafe double ReadChannel(IntPtr pixel, int channel)
    {
        return CvDepth switch
        {
            OpenCvSharp.MatType.CV_8U => ((byte*)pixel)[channel],
            OpenCvSharp.MatType.CV_8S => ((sbyte*)pixel)[channel],
            OpenCvSharp.MatType.CV_16U => ((ushort*)pixel)[channel],
            OpenCvSharp.MatType.CV_16S => ((short*)pixel)[channel],
            OpenCvSharp.MatType.CV_32S => ((int*)pixel)[channel],
            OpenCvSharp.MatType.CV_32F => ((float*)pixel)[channel],
            _ => ((double*)pixel)[channel],
        };
    }

    private unsafe void WriteChannel(IntPtr pixel, int channel, double value)
    {
        switch (CvDepth)
        {
            case OpenCvSharp.MatType.CV_8U: ((byte*)pixel)[channel] = (byte)Math.Clamp(Math.Round(value), byte.MinValue, byte.MaxValue); break;
            case OpenCvSharp.MatType.CV_8S: ((sbyte*)pixel)[channel] = (sbyte)Math.Clamp(Math.Round(value), sbyte.MinValue, sbyte.MaxValue); break;
            case OpenCvSharp.MatType.CV_16U: ((ushort*)pixel)[channel] = (ushort)Math.Clamp(Math.Round(value), ushort.MinValue, ushort.MaxValue); break;
            case OpenCvSharp.MatType.CV_16S: ((short*)pixel)[channel] = (short)Math.Clamp(Math.Round(value), short.MinValue, short.MaxValue); break;
            case OpenCvSharp.MatType.CV_32S: ((int*)pixel)[channel] = (int)Math.Clamp(Math.Round(value), int.MinValue, int.MaxValue); break;
            case OpenCvSharp.MatType.CV_32F: ((float*)pixel)[channel] = (float)value; break;
            default: ((double*)pixel)[channel] = value; break;
        }
    }

    public OpenCvSharp.InputArray GetInputArray() => CvView;

    public OpenCvSharp.OutputArray GetOutputArray() => CvView;

    public OpenCvSharp.InputOutputArray GetInputOutputArray() => CvView;

    public void Dispose()
    {
        roiMat?.Dispose();
        cvMat.Dispose();
    }
}
