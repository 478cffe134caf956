/*
 * Editable share name and description, with change notification.
 */
using System.ComponentModel;

namespace LorraLia.Shared.Sharing;

public interface IPackMetadataEditorContext : INotifyPropertyChanged
{
    string ShareName { get; set; }

    string Description { get; set; }
}
