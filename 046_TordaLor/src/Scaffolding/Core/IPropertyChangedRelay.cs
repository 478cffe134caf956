using System.ComponentModel;

namespace TordaLor.Scaffolding;

/// <summary>
/// Keeps the PropertyChanged subscribers of an object and raises the event for them.
/// </summary>
internal interface IPropertyChangedRelay
{
    void Subscribe(PropertyChangedEventHandler onPropertyChanged);

    void Unsubscribe(PropertyChangedEventHandler onPropertyChanged);

    void RaisePropertyChanged(string propertyName);
}
