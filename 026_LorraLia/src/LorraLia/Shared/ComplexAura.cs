/*
 * Generic aura that owns a list of child auras and exposes it as a source list by forwarding
 * Connect, Preview, Edit and the count and item members to a private SourceListEx. While a child
 * is in the list it carries this aura's Context. Children are disposed when removed, and any still
 * held are disposed along with the parent's anchors.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using DynamicData;
using LorraLia.Shared.Model;
using TordaLor;
using TordaLor.Scaffolding;

namespace LorraLia.Shared
{
    public abstract class ComplexAura<TModel, TProperties> : AuraObjectBase<TProperties>, ISourceList<TModel>
        where TModel : IAuraObject
        where TProperties : class, IAuraProperties, new()
    {
        private readonly ISourceList<TModel> auras = new SourceListEx<TModel>();

        protected ComplexAura()
        {
            // On teardown, each remaining child is cast to IDisposable and disposed.
            Disposable.Create(delegate
            {
                auras.Items.ForEach(delegate (TModel item)
                {
                    ((IDisposable)item).Dispose();
                });
            }).AddTo(base.Anchors);
            auras.Connect().DisposeMany().OnItemAdded(delegate (TModel x)
            {
                x.Context = Context;
            }).OnItemRemoved(delegate (TModel x)
            {
                // Cleared on removal so a detached child no longer points at this aura's context.
                x.Context = null!;
            }).Subscribe().AddTo(base.Anchors);
        }

        public IObservable<IChangeSet<TModel>> Connect(Func<TModel, bool> predicate = null)
        {
            return auras.Connect(predicate);
        }

        public IObservable<IChangeSet<TModel>> Preview(Func<TModel, bool> predicate = null)
        {
            return auras.Preview(predicate);
        }

        public IObservable<int> CountChanged => auras.CountChanged;

        public IReadOnlyList<TModel> Items => auras.Items;

        public int Count => auras.Count;

        public void Edit(Action<IExtendedList<TModel>> updateAction)
        {
            auras.Edit(updateAction);
        }
    }
}
