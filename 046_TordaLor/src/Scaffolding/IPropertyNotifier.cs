using System.ComponentModel;

namespace TordaLor.Scaffolding
{
    internal interface IPropertyNotifier
    {
        void AddPropertyChangedListener(PropertyChangedEventHandler handler);
        void RemovePropertyChangedListener(PropertyChangedEventHandler handler);
        void RaisePropertyChanged(string propertyName);
    }
}
