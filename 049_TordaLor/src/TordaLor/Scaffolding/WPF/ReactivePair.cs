/*
 * Holds a pair of values for ReactiveUI bindings; only the second can be changed, and changing it
 * raises a property-change notification.
 */
using System.Windows;
using System.Windows.Media.Animation;
using TordaLor.Wpf;
using ReactiveUI;

namespace TordaLor.Scaffolding.WPF
{
    internal sealed class ReactivePair<T1, T2> : ReactiveObject
    {
        T1 item1;
        T2 item2;

        public T1 Item1 => item1;

        public T2 Item2
        {
            get => item2;
            set
            {
                // An equal value returns early, so no notification fires.
                if (Equals(item2, value))
                {
                    return;
                }

                item2 = value;
                ((IReactiveObject)this).RaisePropertyChanged(PropertyChangedArgs.SecondPropertyChangedArgs);
            }
        }
    }
}
