// Stand-in for Emgu.CV's colour conversion (the package is not served here): converts one colour
// value to another colour type by running OpenCV's colour conversion on a single 8-bit pixel, with
// BGRA in between, so channel values keep their 8-bit ranges (HSV hue 0..180).
using Emgu.CV.Structure;
using OpenCvSharp;

namespace Emgu.CV;

public static class ColorConversionExtensions
{
    /// <summary>
    /// The colour as a TOther; alpha is kept between four-channel types and is 255 when the source
    /// has none.
    /// </summary>
    public static TOther Convert<TOther>(this IColor color)
        where TOther : struct, IColor
    {
        var target = new TOther();
        var scalar = color.MCvScalar;
        var pixel = new OpenCvSharp.Mat(1, 1, MatType.MakeType(MatType.CV_8U, color.Dimension), new Scalar(scalar.V0, scalar.V1, scalar.V2, scalar.V3));
        foreach (var code in ToBgra(color.GetType()).Concat(FromBgra(typeof(TOther))))
        {
            var converted = new OpenCvSharp.Mat();
            Cv2.CvtColor(pixel, converted, code);
            pixel.Dispose();
            pixel = converted;
        }

        using var result = pixel;
        var values = new double[4];
        unsafe
        {
            var data = (byte*)result.Data;
            for (var channel = 0; channel < target.Dimension; channel++)
            {
                values[channel] = data[channel];
            }
        }

        target.MCvScalar = new MCvScalar(values[0], values[1], values[2], values[3]);
        return target;
    }

    private static ColorConversionCodes[] ToBgra(Type colorType)
    {
        return colorType switch
        {
            _ when colorType == typeof(Bgra) => Array.Empty<ColorConversionCodes>(),
            _ when colorType == typeof(Bgr) => new[] { ColorConversionCodes.BGR2BGRA },
            _ when colorType == typeof(Gray) => new[] { ColorConversionCodes.GRAY2BGRA },
            _ when colorType == typeof(Rgb) => new[] { ColorConversionCodes.RGB2BGRA },
            _ when colorType == typeof(Rgba) => new[] { ColorConversionCodes.RGBA2BGRA },
            _ when colorType == typeof(Hsv) => new[] { ColorConversionCodes.HSV2BGR, ColorConversionCodes.BGR2BGRA },
            _ => throw new NotSupportedException($"Colour {colorType} is not supported")
        };
    }

    private static ColorConversionCodes[] FromBgra(Type colorType)
    {
        return colorType switch
        {
            _ when colorType == typeof(Bgra) => Array.Empty<ColorConversionCodes>(),
            _ when colorType == typeof(Bgr) => new[] { ColorConversionCodes.BGRA2BGR },
            _ when colorType == typeof(Gray) => new[] { ColorConversionCodes.BGRA2GRAY },
            _ when colorType == typeof(Rgb) => new[] { ColorConversionCodes.BGRA2RGB },
            _ when colorType == typeof(Rgba) => new[] { ColorConversionCodes.BGRA2RGBA },
            _ when colorType == typeof(Hsv) => new[] { ColorConversionCodes.BGRA2BGR, ColorConversionCodes.BGR2HSV },
            _ => throw new NotSupportedException($"Colour {colorType} is not supported")
        };
    }
}
