/*
 * A trigger action that, when fired, applies each of its Setters to the associated element or to a
 * named element inside it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Markup;

namespace TordaLor.Scaffolding.WPF
{
    /// <summary>
    /// Lets XAML place Setter elements directly as children of the action.
    /// </summary>
    [ContentProperty("Setters")]
    internal sealed class SetterTriggerAction : TriggerAction<FrameworkElement>
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SetterBaseCollection Setters
        {
            get
            {
                VerifyAccess();
                return setters;
            }
        }

        protected override void Invoke(object parameter)
        {
            foreach (var setterBase in Setters)
            {
                // Only plain Setter is supported; an EventSetter or any other SetterBase aborts
                // the whole invocation, leaving earlier setters already applied.
                if (!(setterBase is Setter setter))
                {
                    throw new NotSupportedException($"Unsupported setter type: {setterBase}");
                }

                // A TargetName that FindName cannot resolve to a DependencyObject causes that
                // setter to be skipped silently instead of failing.
                var element = string.IsNullOrEmpty(setter.TargetName) ? AssociatedObject : AssociatedObject.FindName(setter.TargetName) as DependencyObject;
                if (element == null)
                {
                    continue;
                }

                element.SetValue(setter.Property, setter.Value);
            }
        }

        private readonly SetterBaseCollection setters = new SetterBaseCollection();
    }
}
