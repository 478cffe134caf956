using System.ComponentModel;

namespace TordaLor.Scaffolding;

internal interface IPropertyNotifier
{
    void AddPropertyChanged(PropertyChangedEventHandler handler);
    void RemovePropertyChanged(PropertyChangedEventHandler handler);
    void RaisePropertyChanged(string propertyName);
}
