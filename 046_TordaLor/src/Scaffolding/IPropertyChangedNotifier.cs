using System.ComponentModel;

namespace TordaLor.Scaffolding;

internal interface IPropertyChangedNotifier
{
    void AddPropertyChangedHandler(PropertyChangedEventHandler handler);
    void RemovePropertyChangedHandler(PropertyChangedEventHandler handler);
    void RaisePropertyChanged(string propertyName);
}
