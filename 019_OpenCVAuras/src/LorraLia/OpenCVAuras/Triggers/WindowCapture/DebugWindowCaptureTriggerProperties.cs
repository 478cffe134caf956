/*
 * A sealed subclass of WindowCaptureTriggerProperties whose only change is an override of Version
 * as a plain auto-property. Record equality includes the runtime type, so an instance never equals
 * a base instance that holds the same values.
 */
using Drawing = System.Drawing;
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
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

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture
{
    public sealed record DebugWindowCaptureTriggerProperties : WindowCaptureTriggerProperties
    {
        /// <summary>
        /// As an auto-property, this override keeps its own backing value in place of the base
        /// getter and setter, and it reads as 0 until set.
        /// </summary>
        public override int Version { get; set; }
    }
}
