using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LorraLia.Shared.Items;
using LorraLia.Shared.Services;
using LorraLia.Shared.Sharing;
using LorraLia.Shared.Sharing.Services;
using LorraLia.UI.AuraTree.Services;
using LorraLia.UI.Core.Models;
using LorraLia.UI.Sync.Subscriptions;
using TordaLor.IO;
using AuraFolderProperties = LorraLia.UI.AuraTree.ViewModels.AuraFolderProperties;

namespace LorraLia.UI.Sync;

/// <summary>
/// A folder that follows a share: its sync settings (AuraFolderSyncProperties) are kept in the folder's .sync.json;
/// Synchronize replaces the items under the folder with those of the share's folder, keeping the local ids of the
/// items it placed before (MappingById).
/// </summary>
public sealed class AuraFolderSyncService
{
    private readonly EyeSharedServices sharedServices;
    private readonly IShareProvider shareProvider;
    private readonly IAuraTreeFileReaderWriterV1 readerWriter;
    private readonly IEyePropertiesFileAccessorV1<EyeItemProperties> fileAccessor;
    private readonly IEyeEntityFactory entityFactory;

    public AuraFolderSyncService(
        EyeSharedServices sharedServices,
        IShareProvider shareProvider,
        IAuraTreeFileReaderWriterV1 readerWriter,
        IEyePropertiesFileAccessorV1<EyeItemProperties> fileAccessor,
        IEyeEntityFactory entityFactory)
    {
        this.sharedServices = sharedServices;
        this.shareProvider = shareProvider;
        this.readerWriter = readerWriter;
        this.fileAccessor = fileAccessor;
        this.entityFactory = entityFactory;
    }

    public AuraFolderSyncProperties Read(EyeFolder folder)
    {
        var file = SyncFile(folder);
        return File.Exists(file.FullName) ? readerWriter.ReadFromFile<AuraFolderSyncProperties>(file).GetAwaiter().GetResult() : null;
    }

    public Task Subscribe(EyeFolder folder, ShareInfoMetadata share, bool isLocalClone, IDictionary<string, string> mappingById)
    {
        return readerWriter.WriteToFile(new AuraFolderSyncProperties
        {
            TargetFolderPath = folder.FullPath,
            MappingById = mappingById,
            IsLocalClone = isLocalClone,
            LocalMetadata = share,
            SubscriptionConfig = new ShareAuraSubscriptionConfig { ShareId = share.ShareId },
        }, SyncFile(folder), false);
    }

    public async Task Synchronize(EyeFolder folder)
    {
        var sync = Read(folder) ?? throw new InvalidOperationException($"Folder {folder.FullPath} follows no share");
        var shareId = (sync.SubscriptionConfig as ShareAuraSubscriptionConfig)?.ShareId ?? throw new InvalidOperationException($"Folder {folder.FullPath} follows no share");
        var share = await shareProvider.GetShare(shareId);
        var items = share.Content.OfType<EyeItemProperties>().ToArray();
        var root = items.FirstOrDefault(x => x is AuraFolderProperties && string.IsNullOrEmpty(x.Path)) ?? throw new InvalidOperationException($"Share {shareId} holds no folder");

        foreach (var item in sharedServices.ItemsById.Items.Where(x => x.FullPath.StartsWith(folder.FullPath + "/", StringComparison.OrdinalIgnoreCase)).ToArray())
        {
            await fileAccessor.Delete(sharedServices.AurasFolder, (EyeItemProperties) item.Properties);
        }

        var mapping = new Dictionary<string, string>(sync.MappingById ?? new Dictionary<string, string>());
        foreach (var item in items.Where(x => x != root))
        {
            if (!mapping.TryGetValue(item.Id, out var id))
            {
                id = mapping[item.Id] = item is AuraFolderProperties ? entityFactory.Next(AuraFolderProperties.IdPrefix) : entityFactory.Next();
            }

            item.Id = id;
            item.Path = folder.FullPath + item.Path[root.Name.Length..];
            await fileAccessor.Save(sharedServices.AurasFolder, false, item);
        }

        await Subscribe(folder, share with { Content = null }, sync.IsLocalClone, mapping);
        sharedServices.Load();
    }

    private OSPath SyncFile(EyeFolder folder)
    {
        return new OSPath(Path.Combine(sharedServices.AurasFolder.FullName, folder.FullPath, IAuraTreeFileReaderWriterV1.SyncPropertiesFileName));
    }
}
