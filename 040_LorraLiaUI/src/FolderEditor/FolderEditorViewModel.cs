using System;
using System.Security.Cryptography;
using System.Text;
using LorraLia.Shared.Items;
using LorraLia.UI.AuraTree.ViewModels;
using TordaLor.Scaffolding;
using LorraLia.UI.Sync;

namespace LorraLia.UI.FolderEditor;

/// <summary>
/// The editor of a folder selected in the main window (FolderEditorHeader, FolderPasswordEditor): its permissions
/// and its access password, kept as a salted SHA-512 hash in the folder's saved properties.
/// </summary>
public sealed class FolderEditorViewModel : DisposableReactiveObject
{
    public FolderEditorViewModel(EyeFolder folder, AuraFolderSyncService syncService)
    {
        Folder = folder;
        Sync = syncService.Read(folder);
        SynchronizeCommand = CommandWrapper.Create(async () =>
        {
            try
            {
                Error = null;
                await syncService.Synchronize(folder);
            }
            catch (Exception e)
            {
                Error = e.Message;
            }
        });
    }

    /// <summary>
    /// The share the folder follows (AuraFolderSyncComponent), null when it follows none.
    /// </summary>
    public AuraFolderSyncProperties Sync { get; }

    public ICommandWrapper SynchronizeCommand { get; }

    public string Error { get; private set; }

    public EyeFolder Folder { get; }

    public AuraItemPermissions Permissions
    {
        get => Folder.Permissions;
        set => Folder.Permissions = value;
    }

    public bool HasPassword => !string.IsNullOrEmpty(Folder.AccessPasswordHash);

    /// <summary>
    /// An empty password removes the protection; any other replaces the hash and salt.
    /// </summary>
    public void SetPassword(string password)
    {
        if (string.IsNullOrEmpty(password))
        {
            Folder.AccessPasswordSalt = 0;
            Folder.AccessPasswordHash = null;
            return;
        }

        var salt = BitConverter.ToInt64(RandomNumberGenerator.GetBytes(sizeof(long)));
        Folder.AccessPasswordSalt = salt;
        Folder.AccessPasswordHash = Convert.ToHexString(SHA512.HashData(BitConverter.GetBytes(salt).Concat(Encoding.UTF8.GetBytes(password)).ToArray()));
    }
}
