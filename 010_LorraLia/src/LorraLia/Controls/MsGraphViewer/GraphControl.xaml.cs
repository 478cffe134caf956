/*
 * WPF user control that receives a ReactiveGraph through a bindable Graph dependency property, so
 * the graph can be supplied from XAML or a data context.
 */
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Msagl.Drawing;
using TordaLor.Scaffolding;
using TordaLor.Services;
using TordaLor.Wpf.Scaffolding;

namespace LorraLia.Controls.MsGraphViewer
{
    public partial class GraphControl : UserControl
    {
        /// <summary>
        /// The metadata default is null for this reference type, so Graph stays null until a
        /// binding or caller assigns one.
        /// </summary>
        public static readonly DependencyProperty GraphProperty = DependencyProperty.Register(
            nameof(Graph), typeof(ReactiveGraph), typeof(GraphControl), new PropertyMetadata(default));

        public ReactiveGraph Graph
        {
            get => (ReactiveGraph) GetValue(GraphProperty);
            set => SetValue(GraphProperty, value);
        }
        
        public void Reload()
        {
        }
    }
}
