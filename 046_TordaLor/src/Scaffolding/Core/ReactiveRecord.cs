using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TordaLor.Scaffolding;

/// <summary>
/// Base of records that notify property changes and format themselves with ToStringBuilder.
/// </summary>
public abstract record ReactiveRecord : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected virtual void FormatToString(ToStringBuilder builder)
    {
    }
}
