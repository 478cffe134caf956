// Stand-in for System.Windows.Interactivity (not served): a behavior or trigger action attaches
// to one element, reachable as AssociatedObject while attached.
using System;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity;

public abstract class AttachableObject : DependencyObject
{
    private readonly Type associatedType;
    private DependencyObject associatedObject;

    protected AttachableObject(Type associatedType)
    {
        this.associatedType = associatedType;
    }

    protected DependencyObject AssociatedObjectCore => associatedObject;

    public void Attach(DependencyObject dependencyObject)
    {
        if (ReferenceEquals(dependencyObject, associatedObject))
        {
            return;
        }

        if (associatedObject != null)
        {
            throw new InvalidOperationException($"{GetType()} is already attached to {associatedObject}");
        }

        if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
        {
            throw new InvalidOperationException($"{GetType()} can be attached only to {associatedType}, got {dependencyObject.GetType()}");
        }

        associatedObject = dependencyObject;
        OnAttached();
    }

    public void Detach()
    {
        if (associatedObject == null)
        {
            return;
        }

        OnDetaching();
        associatedObject = null;
    }

    protected virtual void OnAttached()
    {
    }

    protected virtual void OnDetaching()
    {
    }
}

public abstract class Behavior : AttachableObject
{
    protected Behavior(Type associatedType)
        : base(associatedType)
    {
    }
}

public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    protected Behavior()
        : base(typeof(T))
    {
    }

    protected T AssociatedObject => (T)AssociatedObjectCore;
}

public abstract class TriggerAction : AttachableObject
{
    protected TriggerAction(Type associatedType)
        : base(associatedType)
    {
    }

    /// <summary>
    /// Runs the action when attached; the parameter comes from the trigger.
    /// </summary>
    public void CallInvoke(object parameter)
    {
        if (AssociatedObjectCore != null)
        {
            Invoke(parameter);
        }
    }

    protected abstract void Invoke(object parameter);
}

public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
{
    protected TriggerAction()
        : base(typeof(T))
    {
    }

    protected T AssociatedObject => (T)AssociatedObjectCore;
}
