using TordaLor.Scaffolding;
using TordaLor.UI;
using System.Numerics;
using System.Reactive;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ReactiveUI;
using System.Windows.Threading;
using TordaLor.Wpf.Scaffolding;
using System.Reactive.Disposables;
using System.Windows.Media.Effects;
using LorraLia.Shared.Bindings;
using TordaLor;
using TordaLor.Bindings;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Prism;
using Unity;

namespace LorraLia.Controls.Bindings
{
    public partial class BindingViewerDependencies : DisposableReactiveObjectWithLogger
    {
    }
}
