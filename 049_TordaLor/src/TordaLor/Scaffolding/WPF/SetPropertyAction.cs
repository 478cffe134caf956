/*
 * A WPF trigger action that, each time it fires, writes every setter's value straight onto the
 * associated element or onto an element named by the setter's TargetName.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Markup;
using ReactiveUI;

namespace TordaLor.Scaffolding.WPF
{
    internal sealed class ReactivePair<T, TValue> : ReactiveObject
    {
        public T Item1 { get; }
        public TValue Item2 { get; }
    }

    [ContentProperty(nameof(Setters))]
    internal sealed class SetterTriggerAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// The setters that this action applies.
        /// </summary>
        private readonly SetterBaseCollection storedSetters = new SetterBaseCollection();

        /// <summary>
        /// Gets the list of <see cref="Setter"/>s that this action applies when invoked.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SetterBaseCollection Setters
        {
            get
            {
                VerifyAccess();
                return storedSetters;
            }
        }
        protected override void Invoke(object parameter)
        {
            foreach (var setterBase in Setters)
            { 
                // Only plain Setter entries are accepted, so any other SetterBase, such as an
                // EventSetter, throws and stops the run, while setters earlier in the list have
                // already been applied.
                if (!(setterBase is Setter setter))
                {
                    throw new NotSupportedException($"Unknown setter type {setterBase}, only {typeof(Setter)} is supported.");
                }
                
                // An empty TargetName targets the associated element itself. Otherwise FindName
                // looks the name up, and a missing name or a result that is not a DependencyObject
                // gives null, so that setter is skipped.
                var target = string.IsNullOrEmpty(setter.TargetName) ? AssociatedObject : AssociatedObject.FindName(setter.TargetName) as DependencyObject;
                if (target == null)
                { 
                    continue;
                }

                target.SetValue(setter.Property, setter.Value);
            }
        }
    }
}
