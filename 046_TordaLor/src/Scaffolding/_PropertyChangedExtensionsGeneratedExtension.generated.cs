using System.ComponentModel;


namespace TordaLor.Scaffolding;

internal interface IPropertyChangedNotifier
{
	
	public void AddPropertyChangedHandler(System.ComponentModel.PropertyChangedEventHandler handler);

	
	public void RemovePropertyChangedHandler(System.ComponentModel.PropertyChangedEventHandler handler);

	
	public void RaisePropertyChanged(string propertyName);
}
