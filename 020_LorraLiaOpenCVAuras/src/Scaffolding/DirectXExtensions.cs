/*
 * Reads Direct3D 11 textures back into GDI+ bitmaps. Every path ends in the four-argument
 * `ToBitmap`. It copies the requested rectangle of subresource 0 into a CPU-readable staging
 * texture, maps it, and copies the pixels row by row into a locked `Bitmap` whose format comes
 * from `ToPixelFormat`. The other overloads only create the staging textures that overload needs
 * and dispose them once the bitmap is filled. All GPU work goes through the device's immediate
 * context.
 */
using System;
using System.Drawing;
using SharpDX.Direct3D11;
using System.Drawing.Imaging;
using SharpDX;
using SharpDX.DXGI;
using Device = SharpDX.Direct3D11.Device;

namespace LorraLia.OpenCVAuras.Scaffolding;

public static class DirectXExtensions
{
        
    /// <summary>
    /// Uses two staging textures. The first matches the source's full size and format so
    /// `CopyResource` can copy the whole texture; the second is sized to `region` and receives the
    /// cut-out.
    /// </summary>
    public static Bitmap CopyToBitmap(this Texture2D textureToCopy, Device device, Rectangle region)
    {
        var width = textureToCopy.Description.Width;
        var height = textureToCopy.Description.Height;

        using var smallTexture = new Texture2D(device, new Texture2DDescription
        {
            Width = width,
            Height = height,
            MipLevels = 1,
            ArraySize = 1,
            SampleDescription = textureToCopy.Description.SampleDescription,
            Usage = ResourceUsage.Staging,
            BindFlags = BindFlags.None,
            CpuAccessFlags = CpuAccessFlags.Read,
            OptionFlags = ResourceOptionFlags.None,
            Format = textureToCopy.Description.Format,
        });

        using var smallOutputTexture = new Texture2D(device, new Texture2DDescription
        {
            Width = region.Width,
            Height = region.Height,
            MipLevels = 1,
            ArraySize = 1,
            SampleDescription = textureToCopy.Description.SampleDescription,
            Usage = ResourceUsage.Staging,
            BindFlags = BindFlags.None,
            CpuAccessFlags = CpuAccessFlags.Read,
            OptionFlags = ResourceOptionFlags.None,
            Format = textureToCopy.Description.Format
        });

        // `CopyResource` requires source and destination of identical size and format, which is
        // why `smallTexture` copies the source description.
        device.ImmediateContext.CopyResource(textureToCopy, smallTexture);
        return ToBitmap(smallTexture, smallOutputTexture, device, region);
    }

    public static Bitmap ToBitmap(this Texture2D textureToCopy, Device device)
    {
        // The region covers the whole texture: a 1920×1080 texture gives `Rectangle(0, 0, 1920,
        // 1080)`.
        var bitmapSize = new Size(textureToCopy.Description.Width, textureToCopy.Description.Height);
        var textureToCopyRegion = new Rectangle(0, 0, bitmapSize.Width, bitmapSize.Height);
        var result = ToBitmap(textureToCopy, device, textureToCopyRegion);
        return result;
    }

    public static Bitmap ToBitmap(this Texture2D textureToCopy, Device device, Rectangle region)
    {
        // The texture must be a staging texture with CPU read access so that `MapSubresource` can
        // read it later. Its size equals the region, so the copy lands at its origin.
        using var outputTexture = new Texture2D(device, new Texture2DDescription
        {
            Width = region.Width,
            Height = region.Height,
            MipLevels = 1,
            ArraySize = 1,
            SampleDescription = textureToCopy.Description.SampleDescription,
            Usage = ResourceUsage.Staging,
            BindFlags = BindFlags.None,
            CpuAccessFlags = CpuAccessFlags.Read,
            OptionFlags = ResourceOptionFlags.None,
            Format = textureToCopy.Description.Format
        });

        return textureToCopy.ToBitmap(outputTexture, device, region);
    }

    public static Bitmap ToBitmap(this Texture2D textureToCopy, Texture2D outputTexture, Device device, Rectangle region)
    {
        var context = device.ImmediateContext;
        // `ResourceRegion` takes left, top, front, right and bottom, back, with right and bottom
        // exclusive. For region (100, 50, 200×80) the box spans x 100–299 and y 50–129; front 0
        // and back 1 select a single slice. The region must lie inside the source.
        context.CopySubresourceRegion(textureToCopy, 0, new ResourceRegion(region.Left, region.Top, 0, region.Right, region.Bottom, 1), outputTexture, 0);

        var pixelFormat = textureToCopy.Description.Format.ToPixelFormat();
        // Only the visible pixel bytes of each row are copied. For example, 200 pixels at 4 bytes
        // is 800 bytes, so any padding in `RowPitch` or `Stride` is skipped.
        var rowSize = region.Width * pixelFormat.GetBytesPerPixel();
        var data = context.MapSubresource(outputTexture, 0, MapMode.Read, SharpDX.Direct3D11.MapFlags.None);
        // The `finally` unmaps the staging texture even if creating or locking the bitmap throws.
        try
        {
            var bitmap = new Bitmap(region.Width, region.Height, pixelFormat);
            var bitmapData = bitmap.LockBits(new Rectangle(0, 0, region.Width, region.Height), ImageLockMode.WriteOnly, pixelFormat);
            try
            {
                for (var y = 0; y < region.Height; y++)
                {
                    // The mapped row pitch and the bitmap stride can differ, so each row is
                    // addressed with its own step on each side instead of in one block copy.
                    Utilities.CopyMemory(bitmapData.Scan0 + y * bitmapData.Stride, data.DataPointer + y * data.RowPitch, rowSize);
                }
            }
            finally
            {
                bitmap.UnlockBits(bitmapData);
            }

            return bitmap;
        }
        finally
        {
            context.UnmapSubresource(outputTexture, 0);
        }
    }

    public static int GetBytesPerPixel(this PixelFormat pixelFormat)
    {
        // `GetPixelFormatSize` returns bits, so `Format32bppArgb` gives 32 / 8 = 4 bytes.
        return Image.GetPixelFormatSize(pixelFormat) / 8;
    }

    public static PixelFormat ToPixelFormat(this Format format)
    {
        // Every accepted format is 32 bits per pixel and maps to `Format32bppArgb`; the bytes are
        // copied unchanged, with no channel reordering. Any other DXGI format throws
        // `NotSupportedException`.
        return format switch
        {
            Format.R8G8B8A8_Typeless => PixelFormat.Format32bppArgb,
            Format.R8G8B8A8_UNorm => PixelFormat.Format32bppArgb,
            Format.B8G8R8A8_Typeless => PixelFormat.Format32bppArgb,
            Format.B8G8R8A8_UNorm => PixelFormat.Format32bppArgb,
            Format.R10G10B10A2_Typeless => PixelFormat.Format32bppArgb,
            Format.R10G10B10A2_UNorm => PixelFormat.Format32bppArgb,
            _ => throw new NotSupportedException($"{format} is not a supported pixel format"),
        };
    }
}
