/*
 * A UserControl exposes its own Plot and Interaction through IPlotControl. It reports no GPU
 * context, and Replace, Refresh and ShowContextMenu have empty bodies, so calling them changes
 * nothing.
 */
using System.Windows;
using System.Windows.Controls;
using ScottPlot;
using ScottPlot.Control;
using SkiaSharp;
using SkiaSharp.Views.Desktop;

namespace LorraLia.Controls.Controls
{
    public partial class ScottWpfPlot : UserControl, IPlotControl
    {
        public ScottWpfPlot()
        {
            InitializeComponent();
        }

        public Plot Plot { get; } = new();
        public Interaction Interaction { get; } = new();
        public GRContext? GRContext => null;

        public void Replace(Interaction interaction)
        {
        }

        public void Refresh()
        {
        }

        public void ShowContextMenu(Pixel position)
        {
        }
    }
}
