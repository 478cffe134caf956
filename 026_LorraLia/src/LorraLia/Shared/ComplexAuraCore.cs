/*
 * Non-generic container of IAuraCore children that forwards list operations to a private
 * SourceListEx and adds an observable Collection view over them. Children are disposed when
 * removed, and any left over are disposed with the container's anchors. Save and load have nothing
 * to do because the properties type is EmptyAuraProperties.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using DynamicData;
using LorraLia.Shared.Model;
using LorraLia.Shared.Scaffolding;
using TordaLor;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.Shared
{
    public sealed class ComplexAuraCore : AuraModelBase<EmptyAuraProperties>, IComplexAuraCore
    {
        private readonly ISourceListEx<IAuraCore> auras = new SourceListEx<IAuraCore>();

        public ComplexAuraCore()
        {
            Disposable.Create(delegate
            {
                // Skips both the debug log and the disposal loop when the list is empty.
                if (auras.Count > 0)
                {
                    Log.Debug(() => $"Disposing {nameof(IComplexAuraCore)} {this}");
                    Items.ForEach(x => ((IDisposable)x).Dispose());
                }
            }).AddTo(base.Anchors);
            // DisposeMany disposes items as they leave the list. AssignContextToItems receives a
            // delegate that reads Context when it is called, rather than a value captured here.
            auras.Connect().DisposeMany().AssignContextToItems(() => Context).Subscribe().AddTo(base.Anchors);
        }

        public IObservable<IChangeSet<IAuraCore>> Connect(Func<IAuraCore, bool> predicate = null)
        {
            return auras.Connect(predicate);
        }

        public IObservable<IChangeSet<IAuraCore>> Preview(Func<IAuraCore, bool> predicate = null)
        {
            return auras.Preview(predicate);
        }

        public IObservable<int> CountChanged => auras.CountChanged;

        public IEnumerable<IAuraCore> Items => auras.Items;

        public int Count => auras.Count;

        public IReadOnlyObservableCollection<IAuraCore> Collection => auras.Collection;

        public void Edit(Action<IExtendedList<IAuraCore>> updateAction)
        {
            auras.Edit(updateAction);
        }

        protected override void VisitSave(EmptyAuraProperties target)
        {
        }

        protected override void VisitLoad(EmptyAuraProperties source)
        {
        }
    }
}
