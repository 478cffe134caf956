using System.ComponentModel;

namespace TordaLor.Scaffolding
{
    internal interface INotifyPropertyChanged
    {
        void add_PropertyChanged(PropertyChangedEventHandler handler);

        void remove_PropertyChanged(PropertyChangedEventHandler handler);

        void OnPropertyChanged(string propertyName);
    }
}
