using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class MetadataExtensions
    {
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> src)
        {
            var result = new ObservableSource<T>();
            Task.Factory.StartNew(
                async () =>
                {
                    try
                    {
                        while (await src.MoveNext())
                        {
                            result.OnNext(src.Current);
                        }
                        result.OnCompleted();
                    }
                    catch (Exception ex)
                    {
                        result.OnError(ex);
                    }
                });
            
            return result;
        }
        
        public static string GetStringValue(this Metadata src)
        {
            return src.FirstOrDefault(x => StringComparer.Ordinal.Equals(nameof(ServerUtils.ClientVersion), x.Key))?.Value;
        }
        
        public static Version GetVersionValue(this Metadata src)
        {
            var value = src.FirstOrDefault(x => StringComparer.Ordinal.Equals(nameof(ServerUtils.StubVersion), x.Key))?.Value;
            return Version.TryParse(value, out var result) ? result : default;
        }
        
        public static void SetStringValue(this Metadata src, string version)
        {
            src.Add(nameof(ServerUtils.ClientVersion), version);
        }
        
        public static void SetVersionValue(this Metadata src, Version version)
        {
            src.Add(nameof(ServerUtils.StubVersion), version.ToString());
        }
        
        public static void SetCulture(this Metadata src, CultureInfo cultureInfo)
        {
            src.Add(nameof(ServerUtils.Language), cultureInfo.TwoLetterISOLanguageName);
        }
        
        public static CultureInfo GetCulture(this Metadata src)
        {
            var value = src.FirstOrDefault(x => StringComparer.Ordinal.Equals(nameof(ServerUtils.Language), x.Key))?.Value ?? CultureInfo.InvariantCulture.TwoLetterISOLanguageName;
            return new CultureInfo(value);
        }
    }
    
    public class ObservableSource<T> : IObservable<T>
    {
        private readonly object gate = new object();
        private readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        public IDisposable Subscribe(IObserver<T> observer)
        {
            lock (gate)
            {
                observers.Add(observer);
            }
            return new DisposableHandle<T>(this, observer);
        }

        internal void OnNext(T value)
        {
            foreach (var observer in Snapshot())
            {
                observer.OnNext(value);
            }
        }

        internal void OnError(Exception error)
        {
            foreach (var observer in Snapshot())
            {
                observer.OnError(error);
            }
        }

        internal void OnCompleted()
        {
            foreach (var observer in Snapshot())
            {
                observer.OnCompleted();
            }
        }

        internal void Remove(IObserver<T> observer)
        {
            lock (gate)
            {
                observers.Remove(observer);
            }
        }

        private IObserver<T>[] Snapshot()
        {
            lock (gate)
            {
                return observers.ToArray();
            }
        }
    }
    
    public class DisposableHandle<T> : IDisposable
    {
        private readonly ObservableSource<T> owner;
        private readonly IObserver<T> observer;

        internal DisposableHandle(ObservableSource<T> owner, IObserver<T> observer)
        {
            this.owner = owner;
            this.observer = observer;
        }

        public void Dispose()
        {
            owner.Remove(observer);
        }
    }
}
