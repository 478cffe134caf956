using System.ComponentModel;

namespace TordaLor.Scaffolding
{
    internal interface IPropertyChangeNotifier
    {
        void RaisePropertyChanged(string propertyName);

        void SubscribePropertyChanged(PropertyChangedEventHandler handler);

        void UnsubscribePropertyChanged(PropertyChangedEventHandler handler);
    }
}
