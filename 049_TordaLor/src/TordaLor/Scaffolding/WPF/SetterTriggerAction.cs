/*
 * A trigger action that, when fired, applies each Setter in its Setters collection to the
 * associated element or to a named element found from it. Setters come from XAML content; other
 * setter kinds throw, and names that resolve to nothing are skipped.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace TordaLor.Scaffolding.WPF
{
    [ContentProperty("Setters")]
    internal sealed class SetterTriggerAction : TriggerAction<FrameworkElement>
    {
        readonly SetterBaseCollection setters = new SetterBaseCollection();

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SetterBaseCollection Setters
        {
            get
            {
                // VerifyAccess throws if this is read from a thread other than the one that owns
                // this object.
                base.VerifyAccess();
                return setters;
            }
        }

        protected override void Invoke(object parameter)
        {
            foreach (var setterBase in this.Setters)
            {
                var setter = setterBase as Setter;
                if (setter == null)
                {
                    throw new NotSupportedException($"Unsupported setter type {setterBase}, please add relevant overload in SetterTriggerAction to make it work");
                }

                DependencyObject target;
                if (string.IsNullOrEmpty(setter.TargetName))
                {
                    target = base.AssociatedObject;
                }
                else
                {
                    // FindName searches the associated element's name scope; a result that is not
                    // a DependencyObject becomes null and is skipped below.
                    target = base.AssociatedObject.FindName(setter.TargetName) as DependencyObject;
                }
                if (target == null)
                {
                    continue;
                }
                target.SetValue(setter.Property, setter.Value);
            }
        }
    }
}
