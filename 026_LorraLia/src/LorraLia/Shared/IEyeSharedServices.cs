/*
 * Shared app services: creating an aura and finding items, auras, folders or behavior trees by
 * root path and path. It also holds observable caches keyed by string id and lists of each kind,
 * plus the object factory and event logging. Pause, busy, app-active and alpha-access state round
 * it out.
 */
using System.ComponentModel;
using System.Reactive;
using System.Threading.Tasks;
using DynamicData;
using LorraLia.Shared.Bindings;
using LorraLia.Shared.Services;
using TordaLor.Bindings;
using TordaLor.Common;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Shared;

public interface IEyeSharedServices : IPauseController, INotifyPropertyChanged, IBusyController
{
    Task<IAura> CreateAura();

    IEyeItem FindByPath(string rootPath, string path);
    IAura FindAuraByPath(string rootPath, string path);
    IFolder FindFolderByPath(string rootPath, string path);
    IBehaviorTree FindBehaviorTreeByPath(string rootPath, string path);

    IObservableCache<IAura, string> AurasById { get; }
    
    IObservableCache<IAuraObject, string> ModelsById { get; }
    
    IObservableList<IFolder> Folders { get; }
    
    IObservableList<IAura> Auras { get; }
    
    IObservableList<IBehaviorTree> BehaviorTrees { get; }

    IObservableCache<IEyeItem, string> ItemsById { get; }
    
    IAuraObjectFactory AuraObjectFactory { get;  }
    
    IAuraEventLoggingService EventLoggingService { get; }
    
    bool AppIsActive { get; }
    
    bool HasAlphaAccess { get; }
}
