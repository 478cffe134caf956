/*
 * Extension helpers over Emgu CV Mat and Image objects: resize transforms and drawing onto a
 * canvas, raw copies between Mats and native or DirectX memory, pixel search and replacement by
 * color range, element-wise math, scoped ROI changes and an edge-pixel conversion pass. The raw
 * copy and span helpers accept only four-channel Mats and use the Mat's DataSize as the byte
 * count, so any source must supply at least that many bytes. DrawImage picks between the centred
 * copy and a transform from CalculateTransformation. DrawImageCentered relies on UseROI to restore
 * both images' ROIs afterwards.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Numerics;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Intrinsics;
using LorraLia.Graphics.ImageEffects;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using JetBrains.Annotations;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using InvalidOperationException = System.InvalidOperationException;
using Buffer = System.Buffer;

namespace LorraLia.Graphics.Scaffolding;

public static partial class OpenCvExtensions
{
    /// <summary>
    /// Maps originalSize to targetSize. Fit (and Letterbox) and Fill use one uniform scale, centred: Fit the smaller
    /// of the two side ratios, Fill the larger. Example: 200x100 into 100x80 gives Fit 0.5 (100x50) and Fill 0.8
    /// (160x80).
    /// </summary>
    public static Matrix3x2 CalculateTransformation(this ResizeImageMethod resizeImageMethod, Size originalSize, Size targetSize)
    {
        // Ratios are computed in float, so a zero original width or height gives infinity instead
        // of throwing.
        var widthRatio = targetSize.Width / (float)originalSize.Width;
        var heightRatio = targetSize.Height / (float)originalSize.Height;
        return resizeImageMethod switch
        {
            ResizeImageMethod.Stretch => Matrix3x2.CreateScale(targetSize.Width / (float)originalSize.Width, targetSize.Height / (float)originalSize.Height),
            ResizeImageMethod.Original => Matrix3x2.CreateTranslation((float)(targetSize.Width - originalSize.Width) / 2, (float)(targetSize.Height - originalSize.Height) / 2),
            ResizeImageMethod.Fit or ResizeImageMethod.Letterbox or ResizeImageMethod.LetterboxWhite => Centred(Math.Min(widthRatio, heightRatio)),
            ResizeImageMethod.Fill => Centred(Math.Max(widthRatio, heightRatio)),
            _ => throw new ArgumentOutOfRangeException($"Invalid mode: {resizeImageMethod}", nameof(resizeImageMethod))
        };

        // Scale is applied before the translation, which centres the scaled size: 200x100 with Fit
        // into 100x80 moves by (0, 15), with Fill by (-30, 0).
        Matrix3x2 Centred(float scale) => Matrix3x2.CreateScale(scale) * Matrix3x2.CreateTranslation((targetSize.Width - originalSize.Width * scale) / 2, (targetSize.Height - originalSize.Height * scale) / 2);
    }
    
    /// <summary>
    /// Randn overwrites the Mat's contents with normally distributed values rather than adding to
    /// them.
    /// </summary>
    public static void AddNoise(this Mat mat)
    {
        CvInvoke.Randn(mat, new MCvScalar(50), new MCvScalar(10));
    }

    
    /// <summary>
    /// Sizes must match. The locked bitmap memory is wrapped, not copied, using its own stride so
    /// row padding is honoured, and its pixel layout must match TColor and TDepth, e.g.
    /// Format24bppRgb for Bgr bytes. UnlockBits runs even when the copy throws.
    /// </summary>
    public static void CopyFromBitmap<TColor, TDepth>(this Image<TColor, TDepth> image, Bitmap bitmap)
        where TColor : struct, IColor
        where TDepth : new()
    {
        if (image.Height != bitmap.Height)
        {
            throw new ArgumentException($"Image Height ({image.Height}) should be equal to bitmap.Height ({bitmap.Height})");
        }

        if (image.Width != bitmap.Width)
        {
            throw new ArgumentException($"Image Width ({image.Width}) should be equal to bitmap.Width ({bitmap.Width})");
        }
        
        var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly,
            bitmap.PixelFormat);
        try
        {
            using var source = new Image<TColor, TDepth>(image.Width, image.Height, data.Stride, data.Scan0);
            source.CopyTo(image);
        }
        finally
        {
            bitmap.UnlockBits(data);
        }
    }
    
     /// <summary>
     /// Folds RowPitch / 8 64-bit words from DataPointer as hash = hash × 397 XOR word, with
     /// wrapping multiplication. E.g. a RowPitch of 1024 reads 128 words, and any bytes past a
     /// multiple of 8 are not read.
     /// </summary>
     public static ulong ComputeHash(this DataBox dataBox)
     {
         unsafe
         {
             ulong hash = 0;

             var size = dataBox.RowPitch;
             var src = (ulong*)dataBox.DataPointer;
             for (var i = 0; i < size / sizeof(ulong); i++)
             {
                 unchecked
                 {
                     hash = ((hash * 397) ^ src[i]);
                 }
             }

             return hash;
         }
     }

     /// <summary>
     /// Copies the Mat's DataSize bytes from the box's pointer; RowPitch is not consulted, so the
     /// source rows must be laid out exactly as the Mat's.
     /// </summary>
     public static void CopyFrom(this Mat mat, DataBox dataBox)
     {
         unsafe
         {
             CopyFrom(mat, dataBox.DataPointer);
         }
     }
     
    /// <summary>
    /// Returns a span over the Mat's native buffer with DataSize / sizeof(T) elements, e.g. a
    /// 100x100 four-channel byte Mat is 40000 bytes, or 10000 uint elements; it is valid only while
    /// the Mat and its buffer live.
    /// </summary>
    public static Span<T> AsSpan<T>(this Mat mat)
        where T : unmanaged
    {
        if (mat == null)
        {
            throw new ArgumentNullException(nameof(mat));
        }
        
        if (mat.NumberOfChannels != 4)
        {
            throw new NotSupportedException("Unsupported number of channels");
        }

        unsafe
        {
            var src = (T*)mat.DataPointer;
            var size = mat.DataSize / sizeof(T);

            var result = new Span<T>(src, size);
            return result;
        }     
    }
    
    /// <summary>
    /// Same view as AsSpan, exposed as read-only.
    /// </summary>
    [MustDisposeResource]
    public static ReadOnlySpan<T> AsReadOnlySpan<T>(this Mat mat)
        where T : unmanaged
    {
        if (mat == null)
        {
            throw new ArgumentNullException(nameof(mat));
        }
        
        if (mat.NumberOfChannels != 4)
        {
            throw new NotSupportedException("Unsupported number of channels");
        }

        unsafe
        {
            var src = (T*)mat.DataPointer;
            var size = mat.DataSize / sizeof(T);

            var result = new Span<T>(src, size);
            return result;
        }     
    }
    
     /// <summary>
     /// MemoryCopy uses DataSize as both capacity and length, so it writes exactly the Mat's
     /// buffer; src must point at that many readable bytes.
     /// </summary>
     public static void CopyFrom(this Mat mat, nint src)
     {
         if (mat == null)
         {
             throw new ArgumentNullException(nameof(mat));
         }

         if (mat.NumberOfChannels != 4)
         {
             throw new NotSupportedException("Unsupported number of channels");
         }

         unsafe
         {
             var dst = (byte*)mat.DataPointer;
             var size = mat.DataSize;

             Buffer.MemoryCopy((void*)src, dst, size, size);
         }
     }
     
     /// <summary>
     /// Copies from the span's first element; sourceData must hold at least the Mat's DataSize
     /// bytes.
     /// </summary>
     public static void CopyFrom(this Mat mat, ReadOnlySpan<byte> sourceData)
     {
         if (mat == null)
         {
             throw new ArgumentNullException(nameof(mat));
         }

         if (mat.NumberOfChannels != 4)
         {
             throw new NotSupportedException("Unsupported number of channels");
         }

         unsafe
         {
             var src = Unsafe.AsPointer(ref MemoryMarshal.GetReference(sourceData));

             CopyFrom(mat, (nint)src);
         }
     }
    
    /// <summary>
    /// The Letterbox variants get Fit's transform here, and the transform maps imageToDraw's size
    /// onto the canvas's size.
    /// </summary>
    public static void DrawImage<TColor, TDepth>(this Image<TColor, TDepth> canvas, Image<TColor, TDepth> imageToDraw, ResizeImageMethod method = ResizeImageMethod.Stretch) 
        where TColor : struct, IColor 
        where TDepth : struct

    {
        if (method == ResizeImageMethod.Original)
        {
            DrawImageCentered(canvas, imageToDraw);
        }
        else
        {
            var transformation = method.CalculateTransformation(imageToDraw.Size, canvas.Size);
            DrawImageUsingTransformation(canvas, imageToDraw, transformation);
        }
    }
    
    /// <summary>
    /// Fills the canvas with backgroundColor, zero by default, then copies into a centred ROI; e.g.
    /// a 60-row image on a 100-row canvas gets topOffset 100 × 0.4 / 2 = 20. A larger image gives a
    /// negative offset, clamped to 0, and only its canvas-sized top-left part is copied.
    /// </summary>
    public static void DrawImageCentered<TColor, TDepth>(this Image<TColor, TDepth> canvas, Image<TColor, TDepth> imageToDraw, TColor backgroundColor = default) 
        where TColor : struct, IColor 
        where TDepth : struct

    {
        canvas.SetValue(backgroundColor);
        var verticalRatio = (float)(canvas.Rows - imageToDraw.Rows)/canvas.Rows;
        var horizontalRatio = (float)(canvas.Cols - imageToDraw.Cols)/canvas.Cols;
        var topOffset = Math.Max(0, (int)(canvas.Rows * verticalRatio / 2));
        var leftOffset = Math.Max(0, (int)(canvas.Cols * horizontalRatio / 2));
        var roi = new System.Drawing.Rectangle(leftOffset, topOffset, Math.Min(canvas.Width, imageToDraw.Width), Math.Min(canvas.Height, imageToDraw.Height));
        // Both ROIs are restored when these scopes end at method exit, after the copy.
        using var _ = canvas.UseROI(roi);
        using var __ = imageToDraw.UseROI(new System.Drawing.Rectangle(0, 0, roi.Width, roi.Height));
        imageToDraw.CopyTo(canvas);
    }

    public static void ReplacePixels<TColor, TDepth>(
        this Image<TColor, TDepth> image,
        TColor replacementColor,
        TColor lower)
        where TColor : struct, IColor
        where TDepth : new()
    {
        using var mask = new Image<Gray, byte>(image.Size);
        // Equal lower and upper bounds select only pixels whose every channel equals lower
        // exactly; the mask is 255 there and 0 elsewhere.
        CvInvoke.InRange(image, new ScalarArray(lower.MCvScalar), new ScalarArray(lower.MCvScalar), mask);
        image.SetValue(replacementColor, mask);
    }
    
    public static void ReplacePixels<TColor, TDepth>(
        this Image<TColor, TDepth> image,
        TColor replacementColor,
        TColor lower,
        TColor higher)
        where TColor : struct, IColor
        where TDepth : new()
    {
        using var mask = new Image<Gray, byte>(image.Size);
        // Bounds are inclusive per channel; e.g. Bgr lower (0, 0, 200) and higher (50, 50, 255)
        // replaces strongly red pixels.
        CvInvoke.InRange(image, new ScalarArray(lower.MCvScalar), new ScalarArray(higher.MCvScalar), mask);
        image.SetValue(replacementColor, mask);
    }
    
    public static System.Drawing.Point[] FindPixels<TColor, TDepth>(
        this Image<TColor, TDepth> image,
        TColor lower)
        where TColor : struct, IColor
        where TDepth : new()
    {
        using var mask = new Image<Gray, byte>(image.Size);
        CvInvoke.InRange(image, new ScalarArray(lower.MCvScalar), new ScalarArray(lower.MCvScalar), mask);
        // Returns the (x, y) points of exact matches, or an empty array when none match.
        return mask.FindNonZero();
    }
    
    public static System.Drawing.Point[] FindPixels<TColor, TDepth>(
        this Image<TColor, TDepth> image,
        TColor lower, 
        TColor higher
    )
        where TColor : struct, IColor
        where TDepth : new()
    {
        using var mask = new Image<Gray, byte>(image.Size);
        CvInvoke.InRange(image, new ScalarArray(lower.MCvScalar), new ScalarArray(higher.MCvScalar), mask);
        // Same inclusive per-channel range as ReplacePixels, returning the matching locations.
        return mask.FindNonZero();
    }

    public static System.Drawing.Point[] FindNonZero<TColor, TDepth>(this Image<TColor, TDepth> image)
        where TColor : struct, IColor
        where TDepth : new()
    {
        using var points = new VectorOfPoint();
        // FindNonZero needs a single-channel image, which the mask callers above provide.
        CvInvoke.FindNonZero(image, points);
        return points.ToArray();
    }

    /// <summary>
    /// Element-wise product, not a matrix product; the caller owns the returned Mat.
    /// </summary>
    public static Mat Multiply(this Mat mat1, Mat mat2)
    {
        var mat = new Mat();
        CvInvoke.Multiply(mat1, mat2, mat);
        return mat;
    }

    /// <summary>
    /// Computes 1 / (1 + e^-x) per element in four steps: negate, exponentiate, add one, raise to
    /// -1. E.g. 0 gives 0.5 and 2 about 0.88. The Mat must be 32- or 64-bit float, since Exp
    /// accepts only those.
    /// </summary>
    public static void Sigmoid(this Mat mat, Mat output)
    {
        if (mat == null) throw new ArgumentNullException(nameof(mat));

        using var exp = new Mat();
        mat.ConvertTo(exp, mat.Depth, -1.0);
        CvInvoke.Exp(exp, exp);
        exp.ConvertTo(exp, exp.Depth, 1.0, 1.0);
        CvInvoke.Pow(exp, -1.0, output);
    }
    
    /// <summary>
    /// Overwrites the Mat with its own sigmoid.
    /// </summary>
    public static void Sigmoid(this Mat mat)
    {
        mat.Sigmoid(mat);
    }

    /// <summary>
    /// Saves the current ROI, applies roi and returns a handle whose disposal restores the saved
    /// one. With using blocks, nested scopes unwind in reverse order even on exceptions.
    /// </summary>
    [MustDisposeResource]
    public static IDisposable UseROI<TColor, TDepth>(this Image<TColor, TDepth> image, System.Drawing.Rectangle roi)
        where TColor : struct, IColor
        where TDepth : new()
    {
        var prevRoi = image.ROI;
        image.ROI = roi;
        return Disposable.Create(() => image.ROI = prevRoi);
    }

    public static int GetDataSize([NotNull] this Mat mat)
    {
        if (mat == null) throw new ArgumentNullException(nameof(mat));
        
        unsafe
        {
            var dataSize = mat.DataSize;
            return dataSize;
        }
    }
    
    /// <summary>
    /// Output starts as a copy of input. A pixel is replaced in output by converter of its value
    /// when three things hold: it meets condition, it lies at least hx columns from both side
    /// borders, and every pixel from x - hx to x + hx on its row also meets condition. Other pixels
    /// keep their input value. Decisions read input only, so earlier conversions never affect later
    /// ones. E.g. hx 1 at x 5 tests columns 4 to 6.
    /// </summary>
    public static void ConvertEdgePixels(this Image<Gray, byte> input, Image<Gray, byte> output, Size proximity, Predicate<byte> condition, Func<byte, byte> converter)
    {
        if (input == null) throw new ArgumentNullException(nameof(input));
        if (output == null) throw new ArgumentNullException(nameof(output));
        if (condition == null) throw new ArgumentNullException(nameof(condition));
        if (converter == null) throw new ArgumentNullException(nameof(converter));
        if (input.Size != output.Size)
        {
            throw new ArgumentException($"Size is not equal, input: {input.Size}, output: {output.Size}", nameof(input));
        }
        
        input.CopyTo(output);
        
        var hx = proximity.Width;
        var hy = proximity.Height;

        // Checked after the copy, so a throw here still leaves output equal to input.
        if (hx <= 0 || hy <= 0)
        {
            throw new ArgumentException("Size should have positive width and height", nameof(proximity));
        }

        var width = input.Width;
        var height = input.Height;

        for (var x = 0; x < width; x++)
        {
            for (var y = 0; y < height; y++)
            {
                if (!condition((byte)input[y, x].Intensity))
                {
                    continue;
                }

                // The second test also bounds y by hy and walks the same horizontal window starting
                // at x-hx, inside the image.
                if ((hx <= x && x < width - hx &&
                     AnyNeighborMatches(input, x, y, x - hx, (sum, neighbor) => sum + (int)neighbor.Intensity, condition)) ||
                    (hy <= y && y < height - hy && hx <= x && x < width - hx &&
                     AnyNeighborMatches(input, x, y, x - hx, (sum, neighbor) => sum + (int)neighbor.Intensity, condition))
                   )
                {
                    var sourceValue = input[y, x];
                    var convertedValue = new Gray(converter((byte)sourceValue.Intensity));
                    Debug.WriteLine($"{sourceValue} -> {convertedValue}");
                    output[y, x] = convertedValue;
                }
                else
                {
                    Debug.WriteLine($"{x}x{y}: Neighbors doesn't match condition");
                }
            }
        }

        return;

        // acc starts from 0 for each neighbor, so each test sees that neighbor's own intensity
        // cast to byte, and result becomes false if any neighbor fails.
        bool AnyNeighborMatches(Image<Gray, byte> img, int xOriginal, int yOriginal, int start, Func<int, Gray, int> acc, Predicate<byte> predicate)
        {
            var result = true;
            for (var x = start; x <= start + hx * 2; x++)
            {
                var neighbor = img[yOriginal, x];
                var sum = acc(0, neighbor);
                Debug.WriteLine($"{xOriginal}x{yOriginal} {x}x{yOriginal} {neighbor}, sum: {sum}");

                result &= predicate((byte)sum);
            }

            return result;
        }
    }
    
    /// <summary>
    /// Replaces every value v with 1 - v in place by subtracting it from a same-size image of ones;
    /// e.g. 0.25 becomes 0.75.
    /// </summary>
    public static void SubtractFromOne(this Image<Gray, float> image)
    {
        if (image == null) throw new ArgumentNullException(nameof(image));
        using var reference = image.CopyBlank();
        reference.SetValue(1.0);
        CvInvoke.Subtract(reference, image, image);
    }
}
