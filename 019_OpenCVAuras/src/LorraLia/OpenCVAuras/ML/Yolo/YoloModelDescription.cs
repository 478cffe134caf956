/*
 * A mutable settings record that groups the values a YOLO model is described by. It is a class
 * record with public setters, so every holder of an instance shares the same object and sees any
 * change made to it. Record equality compares the Outputs array and the Labels list by reference,
 * not by their contents. Two descriptions that hold equal but separate lists are therefore not
 * equal.
 */
using Drawing = System.Drawing;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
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
using Size = System.Drawing.Size;

namespace LorraLia.OpenCVAuras.ML.Yolo;

public sealed record YoloModelDescription
{
    /// <summary>
    /// Uses System.Drawing.Size through the alias at the top of the file.
    /// </summary>
    public Size Size { get; set; }
    
    public int Dimensions { get; set; }
    
    /// <summary>
    /// No range check is made here; the value is stored exactly as set.
    /// </summary>
    public float Confidence { get; set; }
    
    public float Overlap { get; set; }
    
    /// <summary>
    /// There is no initializer, so this is null until it is assigned.
    /// </summary>
    public string[] Outputs { get; set; }
    
    /// <summary>
    /// Also null until assigned; any IList implementation can be supplied.
    /// </summary>
    public IList<YoloLabel> Labels { get; set; }
}
