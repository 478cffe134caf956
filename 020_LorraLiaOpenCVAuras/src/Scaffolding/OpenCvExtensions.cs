/*
 * Extension helpers that move data between Emgu CV images, mats, bitmaps and SharpDX DataBox
 * memory, draw one image onto another with an affine warp, and search, replace or transform
 * pixels. Most helpers read or write the mat's unmanaged buffer directly through DataPointer and
 * size it with GetDataSize. They therefore assume continuous data, and any span they return is
 * valid only while the mat stays alive and is not reallocated. The pixel helpers work byte by byte
 * and use only the first scalar component of any color passed in.
 */
using System.Buffers;
using System.Diagnostics;
using System.Drawing;
using System.Reactive.Disposables;
using System.Runtime.InteropServices;
using CommunityToolkit.HighPerformance;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using LorraLia.Graphics;
using LorraLia.Graphics.ImageEffects;
using SharpDX;

namespace LorraLia.OpenCVAuras.Scaffolding;

public static partial class OpenCvExtensions
{
    /// <summary>
    /// Adds sparse noise in place: roughly 5% of bytes, those where Next(100) returns 95 to 99, get
    /// a random 0-255 value, and the rest of the noise stays 0. OpenCV's add saturates 8-bit
    /// values, so a pixel at 200 plus noise of 100 ends at 255.
    /// </summary>
    public static void AddNoise(this Mat mat)
    {
        using var noise = new Mat(mat.Size, DepthType.Cv8U, mat.NumberOfChannels);
        noise.SetTo(new MCvScalar(0));
        unsafe
        {
            var random = new Random();
            var data = (byte*)noise.DataPointer;
            for (var i = 0; i < noise.GetDataSize(); i++)
            {
                if (random.Next(100) >= 95)
                {
                    *data = (byte)random.Next(256);
                }

                data++;
            }
        }

        CvInvoke.Add(mat, noise, mat);
    }

    /// <summary>
    /// Throws ArgumentException unless the bitmap and the image have the same width and height. The
    /// bitmap is first read as 8-bit BGRA. Bgr byte targets get a direct color conversion into the
    /// image's own mat, and every other color and depth goes through OcvImageConverter.
    /// </summary>
    public static void CopyFromBitmap<TColor, TDepth>(this Image<TColor, TDepth> image, Bitmap bitmap)
        where TColor : struct, IColor
        where TDepth : new()
    {
        if (bitmap.Width != image.Width || bitmap.Height != image.Height)
        {
            throw new ArgumentException(
                $"Dimensions mismatch, bitmap: [{bitmap.Size}], image: [{image.Size}]", nameof(bitmap));
        }

        using var bitmapImg = bitmap.ToImage<Bgra, byte>();

        if (typeof(TColor) == typeof(Bgr) && typeof(TDepth) == typeof(byte))
        {
            using var bgraMat = bitmapImg.Mat;
            using var bgrMat = image.Mat;
            CvInvoke.CvtColor(bgraMat, bgrMat, ColorConversion.Bgra2Bgr);
        }
        else
        {
            using var converter = new OcvImageConverter<Bgra, byte, TColor, TDepth>();

            converter.Convert(
                bitmapImg, image);
        }
    }

    /// <summary>
    /// Hashes SlicePitch bytes from the box's data pointer with xxHash64, which covers one full
    /// slice including any row padding.
    /// </summary>
    public static ulong ComputeHash(this DataBox dataBox)
    {
        unsafe
        {
            return xxHash.Core.Shared.xxHash64.CalculateHash(new ReadOnlySpan<byte>(dataBox.DataPointer.ToPointer(), dataBox.SlicePitch));
        }
    }

    /// <summary>
    /// Copies the mat's byte size from the box pointer, so the box must hold at least that many
    /// bytes, with rows packed the same way as the mat's.
    /// </summary>
    public static void CopyFrom(this Mat mat, DataBox dataBox)
    {
        mat.CopyFrom(dataBox.DataPointer);
    }
    
    /// <summary>
    /// Views the mat's buffer as T values without copying, and writes go straight into the mat. The
    /// length is total bytes divided by sizeof(T): a 10x10 three-channel byte mat has 300 bytes and
    /// gives 75 floats.
    /// </summary>
    public static Span<T> AsSpan<T>(this Mat mat)
        where T : unmanaged
    {
        unsafe
        {
            var span = new Span<T>(mat.DataPointer.ToPointer(), (int)(mat.GetDataSize() / sizeof(T)));
            return span;
        }
    }


    public static ReadOnlySpan<T> AsReadOnlySpan<T>(this Mat mat)
        where T : unmanaged
    {
        unsafe
        {
            return new ReadOnlySpan<T>(mat.DataPointer.ToPointer(), (int)(mat.GetDataSize() / sizeof(T)));
        }
    }
    
    /// <summary>
    /// The row width in T is total bytes divided by rows and then by sizeof(T): a 4x5
    /// single-channel Cv32F mat has 80 bytes, giving 80/4/4 = 5 columns.
    /// </summary>
    public static ReadOnlySpan2D<T> AsReadOnlySpan2D<T>(this Mat mat)
        where T : unmanaged
    {
        unsafe
        {
            return new ReadOnlySpan2D<T>(
                mat.DataPointer.ToPointer(),
                mat.Rows,
                (int)(mat.GetDataSize() / mat.Rows / sizeof(T)));
        }
    }

    /// <summary>
    /// Copies the mat's full byte size from src in chunks of at most uint.MaxValue bytes, because
    /// CopyMemory takes a uint length. src must point to at least that many readable bytes.
    /// </summary>
    public static void CopyFrom(this Mat mat, nint src)
    {
        var dataSizeBytes = mat.GetDataSize();
        const Int64 maxBufferSize = uint.MaxValue;

        for (var bufferOffset = 0L; bufferOffset < dataSizeBytes; bufferOffset += maxBufferSize) 
        {
            var bufferLength = (uint) Math.Min(dataSizeBytes - bufferOffset, maxBufferSize);
            CopyMemory(mat.DataPointer + (nint) bufferOffset, src + (nint) bufferOffset, bufferLength);
        }
    }

    /// <summary>
    /// Chunks are capped at int.MaxValue because span slicing takes int offsets and lengths. If
    /// sourceData is shorter than the mat's byte size, Slice throws ArgumentOutOfRangeException.
    /// </summary>
    public static void CopyFrom(this Mat mat, ReadOnlySpan<byte> sourceData)
    {
        var dataSizeBytes = mat.GetDataSize();
        const Int64 maxBufferSize = int.MaxValue;

        for (var bufferOffset = 0L; bufferOffset < dataSizeBytes; bufferOffset += maxBufferSize) 
        {
            var bufferLength = (uint) Math.Min(dataSizeBytes - bufferOffset, maxBufferSize);
            var source = sourceData.Slice((int)bufferOffset, (int)bufferLength);
            var destination = mat.AsSpan<byte>().Slice((int)bufferOffset, (int)bufferLength);
            source.CopyTo(destination);
        }
    }
    
    public static void DrawImage<TColor, TDepth>(
        this Image<TColor, TDepth> canvas,
        Image<TColor, TDepth> imageToDraw,
        ResizeImageMethod method = ResizeImageMethod.Cubic)
        where TColor : struct, IColor
        where TDepth : struct
    {
        // Clearing the ROI lets the warp address the whole canvas.
        canvas.ROI = Rectangle.Empty;
            
        // The scale factors from CalculateScale stretch the canvas-sized rectangle around its
        // center. With Item1 = 1.5 and a 200-wide canvas, dx = -(0.5)(0.5)(200) = -50 and width =
        // 300, so the image spans -50..250 and overflows both sides equally.
        var scale = canvas.Size.CalculateScale(imageToDraw.Size);
        var dx = (int) (-(scale.Item1 - 1) * 0.5f * canvas.Width);
        var dy = (int) (-(scale.Item2 - 1) * 0.5f * canvas.Height);
        var width = (int) (scale.Item1 * canvas.Width);
        var height = (int) (scale.Item2 * canvas.Height);

        // Three corner correspondences (top-left, top-right, bottom-left) fully define the affine
        // map from the source image onto the target rectangle.
        var translateMatrix = new PointF[3];
        translateMatrix[0] = new PointF(dx, dy);
        translateMatrix[1] = new PointF(width + dx, dy);
        translateMatrix[2] = new PointF(dx, height + dy);

        var srcPoint = new PointF[3];
        srcPoint[0] = new Point(0, 0);
        srcPoint[1] = new Point(imageToDraw.Width, 0);
        srcPoint[2] = new Point(0, imageToDraw.Height);

        using var rotationMatrix = new Mat(2, 3, DepthType.Cv32F, 1);
        CvInvoke.GetAffineTransform(srcPoint, translateMatrix).CopyTo(rotationMatrix);

        CvInvoke.WarpAffine(imageToDraw, canvas, rotationMatrix, canvas.Size, method.CvGetImageResizeMethod());
    }
        
    /// <summary>
    /// Fills the canvas with backgroundColor, then warps the image to its size divided by the scale
    /// from CalculateScale and centers it. A 400-wide image with scaleX 2 becomes 200 wide, and on
    /// a 300-wide canvas dx = (300 - 200) / 2 = 50.
    /// </summary>
    public static void DrawImageCentered<TColor, TDepth>(
        this Image<TColor, TDepth> canvas, 
        Image<TColor, TDepth> imageToDraw,
        TColor backgroundColor = default) 
        where TColor : struct, IColor 
        where TDepth : struct
    {
        canvas.ROI = Rectangle.Empty;
        canvas.SetValue(backgroundColor);

        var scale = imageToDraw.Size.CalculateScale(canvas.Size);
        var scaleWidth = imageToDraw.Width / scale.scaleX;
        var scaleHeight = imageToDraw.Height / scale.scaleY;
        var dx = (canvas.Width - scaleWidth) / 2.0;
        var dy = (canvas.Height - scaleHeight) / 2.0;
        var translateMatrix = new PointF[3];
            
        translateMatrix[0] = new PointF((float) dx, (float) dy);
        translateMatrix[1] = new PointF((float) (scaleWidth + dx), (float) dy);
        translateMatrix[2] = new PointF((float) dx, (float) (scaleHeight + dy));
            
        var srcPoint = new PointF[3];
        srcPoint[0] = new Point(0,0);
        srcPoint[1] = new Point(imageToDraw.Width, 0);
        srcPoint[2] = new Point(0, imageToDraw.Height);

        using (var rotationMatrix = new Mat(2, 3, DepthType.Cv32F, 1))
        {
            CvInvoke.GetAffineTransform(srcPoint, translateMatrix).CopyTo(rotationMatrix);
            // BorderType.Transparent leaves canvas pixels outside the warped image untouched, so
            // the background fill stays there.
            CvInvoke.WarpAffine(imageToDraw, canvas, rotationMatrix, canvas.Size, Inter.Linear, Warp.Default, BorderType.Transparent);
        }
    }

    /// <summary>
    /// Accepts only Cv8U images and throws ArgumentException otherwise. The buffer is treated as
    /// flat bytes, and only the first component of each color is used. Every byte in every channel
    /// equal to lower's first component becomes replacement's first component.
    /// </summary>
    public static void ReplacePixels<TColor, TDepth>(this Image<TColor, TDepth> image, TColor replacementColor, TColor lower)
        where TColor : struct, IColor
        where TDepth : new()
    {
        if (image.Mat.Depth != DepthType.Cv8U)
        {
            throw new ArgumentException($"Image depth not Cv8u - {image.Mat.Depth}");
        }

        unsafe
        {
            var span = new Span<byte>(image.Mat.DataPointer.ToPointer(), (int)image.Mat.GetDataSize());
            span.Replace((byte)lower.MCvScalar.V0, (byte)replacementColor.MCvScalar.V0);
        }
    }
    
    /// <summary>
    /// Same byte-wise rule as the single-value overload, but with an inclusive range: with low 10
    /// and high 20, bytes 10 and 20 are replaced, while 9 and 21 are kept.
    /// </summary>
    public static void ReplacePixels<TColor, TDepth>(this Image<TColor, TDepth> image, TColor replacementColor, TColor lower, TColor higher)
        where TColor : struct, IColor
        where TDepth : new()
    {
        if (image.Mat.Depth != DepthType.Cv8U)
        {
            throw new ArgumentException($"Image depth not Cv8u - {image.Mat.Depth}");
        }

        var replacement = (byte)replacementColor.MCvScalar.V0;
        var low = lower.MCvScalar.V0;
        var high = higher.MCvScalar.V0;
        unsafe
        {
            var span = new Span<byte>(image.Mat.DataPointer.ToPointer(), (int)image.Mat.GetDataSize());
            for (var idx = 0; idx < span.Length; idx++)
            {
                if (span[idx] >= low && span[idx] <= high)
                {
                    span[idx] = replacement;
                }
            }
        }
    }
    
    /// <summary>
    /// Returns the coordinates of bytes equal to lower's first component, mapping flat index idx to
    /// (idx % Width, idx / Width). Each byte counts as one pixel, so the coordinates match pixel
    /// positions for single-channel images. Returns an empty array when nothing matches.
    /// </summary>
    public static Point[] FindPixels<TColor, TDepth>(this Image<TColor, TDepth> image, TColor lower)
        where TColor : struct, IColor
        where TDepth : new()
    {
        if (image.Mat.Depth != DepthType.Cv8U)
        {
            throw new ArgumentException($"Image depth not Cv8u - {image.Mat.Depth}");
        }

        var result = new List<Point>(1024);
        
        unsafe
        {
            var span = new Span<byte>(image.Mat.DataPointer.ToPointer(), (int)image.Mat.GetDataSize());
            var idx = 0;
            foreach (var item in span)
            {
                if (item == lower.MCvScalar.V0)
                {
                    result.Add(new Point(idx % image.Width, idx / image.Width));
                }
                idx++;
            }
        }

        return result.ToArray();
    }

    public static Point[] FindPixels<TColor, TDepth>(this Image<TColor, TDepth> image, TColor lower, TColor higher)
        where TColor : struct, IColor
        where TDepth : new()
    {
        if (image.Mat.Depth != DepthType.Cv8U)
        {
            throw new ArgumentException($"Image depth not Cv8u - {image.Mat.Depth}");
        }

        var result = new List<Point>();

        var low = lower.MCvScalar.V0;
        var high = higher.MCvScalar.V0;
        unsafe
        {
            var span = new Span<byte>(image.Mat.DataPointer.ToPointer(), (int)image.Mat.GetDataSize());
            var idx = 0;
            var rowIdx = 0;
            var colIdx = 0;
            foreach (var item in span)
            {
                // Clamp leaves item unchanged exactly when low <= item <= high, so this is an
                // inclusive range test. double.Clamp throws if low is greater than high.
                if (double.Clamp(item, low, high) == item)
                {
                    result.Add(new Point(colIdx, rowIdx));
                }

                // Column and row are tracked step by step and wrap to the next row after Width
                // bytes, which gives the same coordinates as idx % Width and idx / Width.
                colIdx++;
                if (++idx >= image.Width)
                {
                    idx = 0;
                    rowIdx++;
                    colIdx = 0;
                }
            }
        }

        return result.ToArray();
    }
    
    /// <summary>
    /// Wraps OpenCV FindNonZero, which expects a single-channel image, and returns the nonzero
    /// pixel coordinates as an array, empty if there are none.
    /// </summary>
    public static Point[] FindNonZero<TColor, TDepth>(this Image<TColor, TDepth> image)
        where TColor : struct, IColor
        where TDepth : new()
    {
        using var argValues = new VectorOfPoint();

        CvInvoke.FindNonZero(image, argValues);

        var result = argValues.ToArray();

        return result;
    }
    
    /// <summary>
    /// Computes mat1 * mat2 with Gemm, using alpha 1 and no added term. The result is preallocated
    /// as a 1 x mat2.Cols float row, which fits a row vector times a matrix. The caller owns the
    /// returned Mat and must dispose it.
    /// </summary>
    public static Mat Multiply(this Mat mat1, Mat mat2)
    {
        var result = new Mat(1, mat2.Cols, DepthType.Cv32F, 1);
        CvInvoke.Gemm(mat1, mat2, 1.0, null, 0.0, result);
        return result;
    }
    
    /// <summary>
    /// Computes 1 / (1 + exp(-x)) element-wise in four passes: negate, exponentiate, add one, take
    /// the reciprocal. For x = 0: negating gives 0, exp gives 1, adding one gives 2 and the
    /// reciprocal gives 0.5. The depth must be floating point for the steps to keep fractions.
    /// </summary>
    public static void Sigmoid(this Mat mat, Mat output)
    {
        mat.ConvertTo(output, mat.Depth, -1);
        CvInvoke.Exp(output, output);
        output.ConvertTo(output, output.Depth, 1, 1);
        CvInvoke.Pow(output, -1, output);
    }
    
    /// <summary>
    /// In-place form of the same four steps, which overwrites mat.
    /// </summary>
    public static void Sigmoid(this Mat mat)
    {
        mat.ConvertTo(mat, mat.Depth, -1);
        CvInvoke.Exp(mat, mat);
        mat.ConvertTo(mat, mat.Depth, 1, 1);
        CvInvoke.Pow(mat, -1, mat);
    }
    
    /// <summary>
    /// Sets the ROI and returns a handle whose Dispose resets it to Rectangle.Empty, which is the
    /// whole image, rather than to any ROI set before the call. Nesting two scopes therefore clears
    /// the outer one early.
    /// </summary>
    public static IDisposable UseROI<TColor, TDepth> (this Image<TColor, TDepth> image, Rectangle roi)
        where TColor : struct, IColor
        where TDepth : new ()
    {
        image.ROI = roi;
        return Disposable.Create(() => image.ROI = Rectangle.Empty);
    }

    /// <summary>
    /// Gives the bytes of pixel data as Cols x Rows x ElementSize, where ElementSize covers all
    /// channels: a 640x480 Bgr byte mat gives 640*480*3 = 921600. Depths not listed, such as Cv32S,
    /// throw NotSupportedException.
    /// </summary>
    public static int GetDataSize(this Mat mat)
    {
        return mat.Depth switch
        {
            DepthType.Cv8U => mat.Cols * mat.Rows * mat.ElementSize,
            DepthType.Cv8S => mat.Cols * mat.Rows * mat.ElementSize,
            DepthType.Cv16U => mat.Cols * mat.Rows * mat.ElementSize,
            DepthType.Cv16S => mat.Cols * mat.Rows * mat.ElementSize,
            DepthType.Cv32F => mat.Cols * mat.Rows * mat.ElementSize,
            DepthType.Cv64F => mat.Cols * mat.Rows * mat.ElementSize,
            _ => throw new NotSupportedException($"Unsupported DepthType {mat.Depth}")
        };
    }

    /// <summary>
    /// For each input pixel that meets condition, writes converter(pixel) to output only if at
    /// least one horizontal neighbour and at least one vertical neighbour fail the condition. All
    /// other output pixels keep their values. The Debug.Assert checks run only in debug builds.
    /// </summary>
    public static void ConvertEdgePixels(
        this Image<Gray, byte> input,
        Image<Gray, byte> output,
        Size proximity,
        Predicate<byte> condition, 
        Func<byte, byte> converter)
    {
        Debug.Assert(input != output);
        Debug.Assert(input.Size == output.Size);
        Debug.Assert(input.Mat.Depth == DepthType.Cv8U);
        Debug.Assert(output.Mat.Depth == DepthType.Cv8U);

        var inputArray = input.Mat.DataPointer;
        var outputArray = output.Mat.DataPointer;
        unsafe
        {
            var inputSpan = new Span<byte>(inputArray.ToPointer(), (int)input.Mat.GetDataSize());
            var outputSpan = new Span<byte>(outputArray.ToPointer(), (int)input.Mat.GetDataSize());
            for (var idx = 0; idx < inputSpan.Length; idx++)
            {
                var currentPixel = inputSpan[idx];
                if (!condition(currentPixel))
                {
                    continue;
                }

                // Horizontal neighbours are proximity.Width bytes away in the flat buffer, clamped
                // to its ends, so near a row edge they come from the adjacent row: in an 8-wide
                // image with proximity (2,1), idx 7 checks 5 and 9.
                var leftPixelIdx = Math.Max(0, idx - proximity.Width);
                var rightPixelIdx = Math.Min(inputSpan.Length - 1, idx + proximity.Width);
                var leftPixel = inputSpan[leftPixelIdx];
                var rightPixel = inputSpan[rightPixelIdx];

                if (condition(leftPixel)
                    && condition(rightPixel))
                {
                    continue;
                }
                
                // Vertical neighbours are proximity.Height full rows away, clamped at the buffer
                // ends: with width 8 and height proximity 1, idx 10 checks 2 and 18.
                var topPixelIdx = Math.Max(0, idx - input.Width * proximity.Height);
                var downPixelIdx = Math.Min(inputSpan.Length - 1, idx + input.Width * proximity.Height);
                var topPixel = inputSpan[topPixelIdx];
                var downPixel = inputSpan[downPixelIdx];
                
                if (condition(topPixel)
                    && condition(downPixel))
                {
                    continue;
                }

                outputSpan[idx] = converter(currentPixel);
            }
        }
    }
    
    /// <summary>
    /// Replaces every value x with 1 - x in place, so 0.25 becomes 0.75, walking the buffer for the
    /// length of the managed Data array.
    /// </summary>
    public static void SubtractFromOne(this Image<Gray, float> image)
    {
        unsafe
        {
            var ptr = (float*)image.Mat.DataPointer;
            for (var idx = 0; idx < image.Data.Length; idx++)
            {
                *ptr = 1 - *ptr;
                ptr++;
            }
        }
    }
}
