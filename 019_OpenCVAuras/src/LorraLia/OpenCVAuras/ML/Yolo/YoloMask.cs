/*
 * Holds one single-channel float mask image together with the float rectangle it applies to, and
 * disposes the image when it is disposed. Because it is a struct, every copy refers to the same
 * Image object. Disposing any one copy therefore frees the image for all copies, so only one owner
 * should call Dispose.
 */
using Drawing = System.Drawing;
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Drawing;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using DynamicData;
using DynamicData.Binding;
using Emgu.CV;
using Emgu.CV.Features2D;
using Emgu.CV.Quality;
using Emgu.CV.Reg;
using Emgu.CV.Structure;
using Emgu.CV.Tracking;
using Emgu.CV.Util;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using LorraLia.OpenCVAuras.ML.Yolo;
using LorraLia.OpenCVAuras.ML.Yolo.BarracudaOnnx;
using LorraLia.OpenCVAuras.ML.Yolo.RawOnnx;
using LorraLia.OpenCVAuras.Scaffolding;
using LorraLia.OpenCVAuras.Scaffolding.Wpf;
using LorraLia.OpenCVAuras.Metadata.Auras;
using LorraLia.OpenCVAuras.Services;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using GuiLabs.Undo;
using JetBrains.Annotations;
using TordaLor;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.Casting;
using TordaLor.Scaffolding.Wpf;
using TordaLor.Scaffolding.WPF;
using TordaLor.Services;
using TordaLor.UI;
using YamlDotNet.Serialization;
using Image = Emgu.CV.Image<Emgu.CV.Structure.Rgba, byte>;
using Rect = System.Drawing.Rectangle;
using Point = System.Drawing.Point;

namespace LorraLia.OpenCVAuras.ML.Yolo;

public readonly record struct YoloMask : IDisposable
{
    /// <summary>
    /// DrawMask thresholds these float values, at 0.5 unless told otherwise, to produce a byte
    /// mask.
    /// </summary>
    public required Image<Gray, float> MaskImage { get; init; }
    
    /// <summary>
    /// Kept as a float rectangle; DrawMask rounds it with Rectangle.Round before drawing.
    /// </summary>
    public required RectangleF MaskBounds { get; init; }
    
    public void Dispose()
    {
        // The null-conditional call lets default(YoloMask), whose image is null, be disposed
        // without throwing.
        MaskImage?.Dispose();
    }
}
