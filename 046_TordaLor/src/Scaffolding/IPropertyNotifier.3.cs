using System.ComponentModel;

namespace TordaLor.Scaffolding;

internal interface IPropertyNotifier
{
    void AddPropertyChangedHandler(PropertyChangedEventHandler handler);

    void RemovePropertyChangedHandler(PropertyChangedEventHandler handler);

    void RaisePropertyChanged(string ev);
}
