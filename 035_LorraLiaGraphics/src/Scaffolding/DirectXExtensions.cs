/*
 * Copies Direct3D 11 textures, whole or a rectangle of them, into System.Drawing bitmaps. Each
 * path copies GPU data onto a Staging texture that the CPU may read, maps it, builds a 32bpp ARGB
 * bitmap from the mapped rows and unmaps in a finally block. CopyToBitmap copies the region
 * straight into staging and clones a bitmap that wraps the mapped memory. The ToBitmap overloads
 * chain from the full texture, to a region with a temporary render-target texture, to the worker
 * that resolves multisampled sources and copies row by row. All GPU work goes through the device's
 * immediate context, which is not meant for concurrent use.
 */
using System;
using System.Numerics;
using System.Drawing;
using System.Drawing.Imaging;
using LorraLia.Graphics.ImageEffects;
using Emgu.CV;
using Emgu.CV.Structure;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using WinWinColor = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;
using Device = SharpDX.Direct3D11.Device;
using MapFlags = SharpDX.Direct3D11.MapFlags;
using Buffer = System.Buffer;

namespace LorraLia.Graphics.Scaffolding;

public static class DirectXExtensions
{
    /// <summary>
    /// The region must lie inside textureToCopy, and the source format must be copy-compatible with
    /// B8G8R8A8_UNorm. That format's in-memory byte order B, G, R, A matches Format32bppArgb, so no
    /// channel swizzle is needed.
    /// </summary>
    public static Bitmap CopyToBitmap(
        this Texture2D textureToCopy, 
        Device device, 
        Rectangle region)
    {
        // A Staging texture with CPU read access is the kind MapSubresource can read, though it
        // cannot be bound to the pipeline; it is sized to the region so the copy lands at its
        // origin.
        using var framesTextureCopy = new Texture2D(
            device,
            new Texture2DDescription
            {
                CpuAccessFlags = CpuAccessFlags.Read,
                BindFlags = BindFlags.None,
                Format = Format.B8G8R8A8_UNorm,
                Width = region.Width,
                Height = region.Height,
                OptionFlags = ResourceOptionFlags.None,
                MipLevels = 1,
                ArraySize = 1,
                SampleDescription = { Count = 1, Quality = 0 },
                Usage = ResourceUsage.Staging
            });
        // Right and Bottom are exclusive, and Front 0 to Back 1 selects the single slice of a 2D
        // texture; e.g. region (10, 20, 100x50) copies columns 10 to 109 and rows 20 to 69.
        device.ImmediateContext.CopySubresourceRegion(textureToCopy, 0, new ResourceRegion
        {
            Left = region.Left,
            Top = region.Top,
            Right = region.Right,
            Bottom = region.Bottom,
            Front = 0,
            Back = 1
        }, framesTextureCopy, 0);
        // Mapping without DoNotWait blocks until the GPU copy has finished; RowPitch can exceed
        // Width × 4 because drivers may pad rows.
        var frameData = device.ImmediateContext.MapSubresource(framesTextureCopy, 0, MapMode.Read, MapFlags.None);
        try
        {
            // This bitmap only wraps the mapped pointer, with RowPitch as stride, and owns no
            // pixels, so the copy made on return must be taken before the finally block unmaps the
            // memory.
            using var mappedBitmap = new Bitmap(region.Width, region.Height, frameData.RowPitch, System.Drawing.Imaging.PixelFormat.Format32bppArgb, frameData.DataPointer);
            return new Bitmap(mappedBitmap);
        }
        finally
        {
            // Unmapping even on failure keeps the staging texture from being disposed while still
            // mapped.
            device.ImmediateContext.UnmapSubresource(framesTextureCopy, 0);
        }
    }
    
    /// <summary>
    /// Converts the full texture by building a region from its description; ToPixelFormat throws
    /// ArgumentOutOfRangeException first when the format is neither R8G8B8A8_UNorm nor
    /// B8G8R8A8_UNorm.
    /// </summary>
    public static Bitmap ToBitmap(
        this Texture2D textureToCopy, 
        Device device)
    {
        var desc = textureToCopy.Description;
        var pixelFormat = desc.Format.ToPixelFormat();
        var region = new Rectangle(0, 0, desc.Width, desc.Height);
        return ToBitmap(textureToCopy, device, region);
    }
    
    /// <summary>
    /// Serves callers with no output texture of their own by creating a region-sized render target
    /// on every call, which meets the worker's size requirement exactly.
    /// </summary>
    public static Bitmap ToBitmap(
        this Texture2D textureToCopy, 
        Device device, 
        Rectangle region)
    {
        // Intermediate render-target texture used as the copy target; it is disposed in finally
        // whether or not the conversion throws.
        var resultTexture = new Texture2D(
            device,
            new Texture2DDescription
            {
                CpuAccessFlags = CpuAccessFlags.None,
                BindFlags = BindFlags.RenderTarget,
                Format = Format.B8G8R8A8_UNorm,
                Width = region.Width,
                Height = region.Height,
                OptionFlags = ResourceOptionFlags.None,
                MipLevels = 1,
                ArraySize = 1,
                SampleDescription = { Count = 1, Quality = 0 },
                Usage = ResourceUsage.Default
            });
        try
        {
            return ToBitmap(textureToCopy, resultTexture, device, region);
        }
        finally
        {
            resultTexture.Dispose();
        }
    }
    
    /// <summary>
    /// Copies region of textureToCopy, resolved first when multisampled, into outputTexture, then into
    /// a staging texture, and copies rows into a 32bpp Bitmap. outputTexture must be B8G8R8A8 and no
    /// smaller than region.
    /// </summary>
    public static Bitmap ToBitmap(
        this Texture2D textureToCopy, 
        Texture2D outputTexture,
        Device device, 
        Rectangle region)
    {
        // Source box in textureToCopy coordinates; the copies below place it at the destination's
        // origin.
        var sourceBox = new ResourceRegion
        {
            Left = region.Left,
            Top = region.Top,
            Right = region.Right,
            Bottom = region.Bottom,
            Front = 0,
            Back = 1
        };
        var sourceDesc = textureToCopy.Description;
        // A multisampled source is first resolved to one sample per pixel, since copies into the
        // single-sample output need matching sample counts.
        if (sourceDesc.SampleDescription.Count > 1)
        {
            // Sized to the whole source rather than the region, so sourceBox coordinates stay
            // valid for the following copy.
            using var resolvedTexture = new Texture2D(
                device,
                new Texture2DDescription
                {
                    CpuAccessFlags = CpuAccessFlags.None,
                    BindFlags = BindFlags.None,
                    Format = Format.B8G8R8A8_UNorm,
                    Width = sourceDesc.Width,
                    Height = sourceDesc.Height,
                    OptionFlags = ResourceOptionFlags.None,
                    MipLevels = 1,
                    ArraySize = 1,
                    SampleDescription = { Count = 1, Quality = 0 },
                    Usage = ResourceUsage.Default
                });
            // Resolving averages the samples of each pixel; the source must be in a format
            // compatible with B8G8R8A8_UNorm.
            device.ImmediateContext.ResolveSubresource(textureToCopy, 0, resolvedTexture, 0, Format.B8G8R8A8_UNorm);
            device.ImmediateContext.CopySubresourceRegion(resolvedTexture, 0, sourceBox, outputTexture, 0);
        }
        else
        {
            device.ImmediateContext.CopySubresourceRegion(textureToCopy, 0, sourceBox, outputTexture, 0);
        }
        
        // The output texture is a render target without CPU access, so its contents are copied
        // once more into this readable staging texture.
        using var frameTexture = new Texture2D(
            device,
            new Texture2DDescription
            {
                CpuAccessFlags = CpuAccessFlags.Read,
                BindFlags = BindFlags.None,
                Format = Format.B8G8R8A8_UNorm,
                Width = region.Width,
                Height = region.Height,
                OptionFlags = ResourceOptionFlags.None,
                MipLevels = 1,
                ArraySize = 1,
                SampleDescription = { Count = 1, Quality = 0 },
                Usage = ResourceUsage.Staging
            });
        // Reads only the top-left region-sized area, so an output texture larger than the region
        // also works.
        device.ImmediateContext.CopySubresourceRegion(outputTexture, 0, new ResourceRegion
        {
            Left = 0,
            Top = 0,
            Right = region.Width,
            Bottom = region.Height,
            Front = 0,
            Back = 1
        }, frameTexture, 0);
        
        // Blocks until the chain of copies has run on the GPU.
        var frameData = device.ImmediateContext.MapSubresource(frameTexture, 0, MapMode.Read, MapFlags.None);
        try
        {
            // A managed-owned bitmap is filled here instead of wrapping the mapped pointer, so it
            // stays valid after unmapping.
            var bitmap = new Bitmap(region.Width, region.Height, PixelFormat.Format32bppArgb);
            var memoryData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                ImageLockMode.WriteOnly, bitmap.PixelFormat);
            try
            {
                unsafe
                {
                    var source = frameData.DataPointer;
                    var destination = new IntPtr(memoryData.Scan0.ToInt64());
                    var sourceSize = frameTexture.Description.Width * frameTexture.Description.Height *
                                     bitmap.PixelFormat.GetBytesPerPixel();
                    var destinationSize = frameData.RowPitch * bitmap.Height;
                    // Each row carries Width × 4 meaningful bytes; e.g. width 100 gives 400 bytes,
                    // and with a RowPitch of 512 the loop skips 112 padding bytes per row.
                    var sourceStride = frameTexture.Description.Width * bitmap.PixelFormat.GetBytesPerPixel();
                    // GDI+ pads strides to 4 bytes, which a 32bpp row already fills, so Width × 4
                    // is the bitmap's stride.
                    var destinationStride = bitmap.Width * bitmap.PixelFormat.GetBytesPerPixel();

                    var i = 0;

                    // Copies Height rows: the source advances by RowPitch to skip GPU padding, the
                    // destination by the packed bitmap stride.
                    do
                    {
                        Buffer.MemoryCopy((void*)source, (void*)destination, destinationSize, sourceStride);

                        source += frameData.RowPitch;
                        destination += destinationStride;

                        i++;
                    } while (i < bitmap.Height);
                }
            }
            finally
            {
                // Unlocking commits the written pixels; it runs before the outer finally unmaps
                // the staging texture.
                bitmap.UnlockBits(memoryData);
            }

            return bitmap;
        }
        finally
        {
            device.ImmediateContext.UnmapSubresource(frameTexture, 0);
        }
    }
    
    /// <summary>
    /// Gives the byte count of the listed uncompressed GDI+ formats, e.g. 3 for Format24bppRgb and
    /// 8 for Format64bppArgb. Indexed and all other formats yield 0, which makes any size computed
    /// from it 0.
    /// </summary>
    public static int GetBytesPerPixel(this PixelFormat pixelFormat)
    {
        // For the moment, there is no function to get the bytes per pixel of a PixelFormat
        switch (pixelFormat)
        {
            case PixelFormat.Format16bppGrayScale:
                return 2;

            case PixelFormat.Format16bppRgb555:
            case PixelFormat.Format16bppRgb565:
            case PixelFormat.Format16bppArgb1555:
                return 2;

            case PixelFormat.Format24bppRgb:
                return 3;

            case PixelFormat.Format32bppArgb:
            case PixelFormat.Format32bppPArgb:
            case PixelFormat.Format32bppRgb:
                return 4;

            case PixelFormat.Format48bppRgb:
                return 6;

            case PixelFormat.Format64bppArgb:
            case PixelFormat.Format64bppPArgb:
                return 8;

            default:
                return 0;
        }
    }
    
    /// <summary>
    /// Only the two 8-bit four-channel formats map, both to Format32bppArgb; any other format
    /// throws ArgumentOutOfRangeException without a message.
    /// </summary>
    public static PixelFormat ToPixelFormat(this Format format)
    {
        switch (format)
        {
            case Format.R8G8B8A8_UNorm:
            case Format.B8G8R8A8_UNorm:
                return PixelFormat.Format32bppArgb;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
