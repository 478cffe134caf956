using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Pfim;
using TordaLor.Modularity;
using PfimDecoder = Pfim.Pfim;

namespace LorraLia.Graphics.Services;

/// <summary>
/// Turns a materialized image resource into one WPF (and a browser) can decode: PNG, JPEG, GIF, BMP, TIFF and ICO
/// content is kept as it is; other content (DDS and TGA textures) is decoded by Pfim and encoded as PNG.
/// </summary>
public sealed class ImageBinaryResourceResolver : IImageBinaryResourceResolver
{
    private static readonly byte[][] WpfImageSignatures =
    {
        new byte[] { 0x89, 0x50, 0x4E, 0x47 }, // PNG
        new byte[] { 0xFF, 0xD8, 0xFF }, // JPEG
        "GIF8"u8.ToArray(),
        "BM"u8.ToArray(),
        new byte[] { 0x49, 0x49, 0x2A, 0x00 }, // TIFF, little-endian
        new byte[] { 0x4D, 0x4D, 0x00, 0x2A }, // TIFF, big-endian
        new byte[] { 0x00, 0x00, 0x01, 0x00 }, // ICO
    };

    public Task<BinaryResourceRef> ToWpfImage(BinaryResourceRef resourceRef, CancellationToken cancellationToken)
    {
        var data = resourceRef.Value ?? throw new ArgumentException($"The resource {resourceRef.Id} is not materialized", nameof(resourceRef));
        if (WpfImageSignatures.Any(x => data.AsSpan().StartsWith(x)))
        {
            return Task.FromResult(resourceRef);
        }

        return Task.Run(() => resourceRef with { Value = ToPng(data) }, cancellationToken);
    }

    private static byte[] ToPng(byte[] data)
    {
        using var image = PfimDecoder.FromStream(new MemoryStream(data));
        var pixelFormat = image.Format switch
        {
            ImageFormat.Rgba32 => PixelFormats.Bgra32,
            ImageFormat.Rgb24 => PixelFormats.Bgr24,
            ImageFormat.Rgb8 => PixelFormats.Gray8,
            ImageFormat.R5g6b5 => PixelFormats.Bgr565,
            ImageFormat.R5g5b5 => PixelFormats.Bgr555,
            _ => throw new NotSupportedException($"Image format {image.Format} is not supported")
        };
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(BitmapSource.Create(image.Width, image.Height, 96, 96, pixelFormat, null, image.Data, image.Stride)));
        using var output = new MemoryStream();
        encoder.Save(output);
        return output.ToArray();
    }
}
