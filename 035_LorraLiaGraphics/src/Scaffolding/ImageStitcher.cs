using System;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.Features2D;
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace LorraLia.Graphics.Scaffolding;

public sealed partial class ImageStitcher
{
    public Image<Bgr, byte> Canvas { get; private set; }

    public VectorOfKeyPoint KeyPoints { get; } = new();

    public void Add(ImageWithKeyPoints imageWithKeyPoints)
    {
        // Stitches the new image onto the current canvas, then grows the canvas if the input is
        // larger in either dimension.
        Canvas = Stitch(imageWithKeyPoints, ImageWithKeyPoints.New(Canvas));

        // Update the canvas size if necessary
        if (Canvas.Width < imageWithKeyPoints.Image.Width || Canvas.Height < imageWithKeyPoints.Image.Height)
        {
            // The replacement canvas is a new image of the larger size, and the stitched
            // result is copied over into its top-left corner.
            var grownCanvas = new Image<Bgr, byte>(Math.Max(Canvas.Width, imageWithKeyPoints.Image.Width), Math.Max(Canvas.Height, imageWithKeyPoints.Image.Height));
            grownCanvas.ROI = new Rectangle(Point.Empty, Canvas.Size);
            Canvas.CopyTo(grownCanvas);
            grownCanvas.ROI = Rectangle.Empty;
            Canvas = grownCanvas;
        }
    }
    
    public ImageWithKeyPoints Add(Image<Bgr, byte> inputImage) 
    {
        var inputImageWithKeyPoints = ImageWithKeyPoints.New(inputImage);
        Add(inputImageWithKeyPoints);
        return inputImageWithKeyPoints;
    }
}
