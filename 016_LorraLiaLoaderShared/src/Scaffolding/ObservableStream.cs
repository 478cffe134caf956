using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public partial class ObservableStream<T> : IObservable<T>
    {
        /// <summary>
        /// The function source takes precedence over the value projection. With neither set, the
        /// observer never gets a value or a completion.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (function != null)
            {
                return Observable.Defer(() => function(QueueFactory()))
                    .Do(x => Next.OnNext(x))
                    .Subscribe(observer);
            }
            
            if (value != null)
            {
                // Distinct drops every repeat seen during this subscription, not just consecutive
                // ones. Only first-seen values reach Next and the observer.
                return QueueFactory()
                    .Select(x => value(x))
                    .Distinct()
                    .Do(x => Next.OnNext(x))
                    .Subscribe(observer);
            }

            return Observable.Never<T>().Subscribe(observer);
        }
    }
}
