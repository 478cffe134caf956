/*
 * Publishes where the control sits inside its window: Location holds the control's top-left corner
 * in the coordinates of its nearest Window ancestor, recomputed after each arrange pass and each
 * render so bindings follow moves and resizes.
 */
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class ContentControlEx : ContentControl
    {
        public static readonly DependencyProperty LocationProperty =
            DependencyProperty.Register(nameof(Location), typeof(Point), typeof(ContentControlEx), new PropertyMetadata(default(Point)));

        public Point Location
        {
            get => (Point) GetValue(LocationProperty);
            set => SetValue(LocationProperty, value);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var result = base.ArrangeOverride(finalSize);
            UpdateLocation();
            return result;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            UpdateLocation();
        }

        private void UpdateLocation()
        {
            var window = this.FindVisualAncestor<Window>();
            // Translating the origin (0,0) gives the top-left corner; a control drawn 10 px right
            // and 20 px down from the window's corner yields (10, 20).
            Location = TranslatePoint(new Point(), window);
        }
    }
}
