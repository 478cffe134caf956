using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Threading;
using LorraLia.Controls.Controls;
using OpenTK;
using OpenTK.Wpf;
using SkiaSharp;
using SkiaSharp.Views.Desktop;
using Size = System.Windows.Size;

namespace LorraLia.Controls.Controls
{
    /// <summary>
    /// An OpenGL SKSurface WPF control.
    /// </summary>
    [DefaultEvent(nameof(PaintSurface))]
    [DefaultProperty(nameof(Name))]
    public sealed partial class SKGLElementEx : GLWpfControl, IDisposable
    {
        public SKSize CanvasSize => drawingPipeline.CanvasSize;

        public GRContext? GrContext => renderTargetPipeline.GrContext;

        /// <summary>
        /// Occurs when the surface needs to be painted.
        /// </summary>
        [Category("Appearance")]
        public event EventHandler<SKPaintGLSurfaceEventArgs>? PaintSurface;

        public void Dispose()
        {
            // Null-conditional calls let Dispose run before the pipelines exist; only
            // renderTargetPipeline is set to null, so GrContext must not be read afterwards.
            drawingPipeline?.Dispose();
            renderTargetPipeline?.Dispose();
            renderTargetPipeline = null;
        }

        /// <summary>
        /// Initializes the OpenGL context if it has not been initialized yet.
        /// </summary>
        public void Initialize()
        {
            // A non-null glInfo means the context was already created, so repeated calls do
            // nothing.
            if (glInfo == null)
            {
                InitContext(Settings);
            }
        }
    }
}
