using System.ComponentModel;
using System.Reactive.Linq;
using System.Reflection;
using DynamicData;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Tests.TordaLorNative;
using TordaLor;
using TordaLor.Native;
using Xunit;

namespace LorraLia.Tests.Shared
{
    public class ServicesTests
    {
        /// <summary>
        /// Interface double: getters read Values, PropertyChanged is raised by Set.
        /// </summary>
        public class Fake : DispatchProxy
        {
            private readonly Dictionary<string, object> values = new();
            private PropertyChangedEventHandler handlers;

            public static T Create<T>(params (string Name, object Value)[] values)
            {
                var result = DispatchProxy.Create<T, Fake>();
                foreach (var (name, value) in values)
                {
                    ((Fake) (object) result).values[name] = value;
                }
                return result;
            }

            public static void Set(object target, string name, object value)
            {
                var fake = (Fake) target;
                fake.values[name] = value;
                fake.handlers?.Invoke(target, new PropertyChangedEventArgs(name));
            }

            protected override object Invoke(MethodInfo method, object[] args)
            {
                switch (method.Name)
                {
                    case "add_PropertyChanged":
                        handlers += (PropertyChangedEventHandler) args[0];
                        return null;
                    case "remove_PropertyChanged":
                        handlers -= (PropertyChangedEventHandler) args[0];
                        return null;
                }
                if (method.Name.StartsWith("get_") && values.TryGetValue(method.Name[4..], out var value))
                {
                    return value;
                }
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        [Fact]
        public void TheWindowSelectorFollowsTheListWindowMatchingTheTarget()
        {
            using var windows = new SourceList<IWindowHandle>();
            var provider = Fake.Create<IWindowListProvider>(("WindowList", windows.AsObservableList()));
            using var selector = new WindowSelector(provider);
            var editor = new TestWindowHandle { Handle = new IntPtr(1), Title = "Untitled - Notepad" };
            var strict = new TestWindowHandle { Handle = new IntPtr(2), Title = "notepad" };

            selector.TargetWindow = "NOTEPAD";
            windows.AddRange(new[] { editor, strict });
            Assert.Equal(new IWindowHandle[] { editor, strict }, selector.MatchingWindowList);
            Assert.Same(editor, selector.ActiveWindow);

            selector.TargetWindow = "_strict:notepad";
            Assert.Same(strict, selector.ActiveWindow);

            windows.Remove(strict);
            Assert.Null(selector.ActiveWindow);
        }

        private sealed class TestWindowHandleProvider : IWindowHandleProvider
        {
            public IWindowHandle GetByWindowHandle(IntPtr hwnd) => new TestWindowHandle { Handle = hwnd };

            public IMonitorHandle GetByMonitorHandle(IntPtr hMonitor) => throw new NotSupportedException();

            public IMonitorHandle GetMonitorByWindowHandle(IntPtr hwnd) => throw new NotSupportedException();
        }

        [Fact]
        public void TheWindowListFollowsTheRefreshedHandlesWithoutTheIgnoredWindows()
        {
            using var provider = new WindowListProvider(new TestWindowHandleProvider());
            provider.RefreshWindowList(new IntPtr[] { 1, 2, 3 });
            var first = provider.AllWindowList.Items.First();
            var second = provider.AllWindowList.Items.Single(x => x.Handle == 2);

            provider.AddToUserBlacklist(second);
            provider.RefreshWindowList(new IntPtr[] { 1, 2 });

            Assert.Equal(new nint[] { 1 }, provider.WindowList.Items.Select(x => x.Handle));
            Assert.Same(first, provider.WindowList.Items.Single());
            Assert.True(provider.IgnoredWindows.Lookup(2).HasValue);

            provider.RemoveFromUserBlacklist(second);
            Assert.Equal(new nint[] { 1, 2 }, provider.WindowList.Items.Select(x => x.Handle).OrderBy(x => x));
        }

        [Theory]
        [InlineData(AuraEvaluatorOperationMode.All, false)]
        [InlineData(AuraEvaluatorOperationMode.Any, true)]
        public void TheListStateCombinesTheLinkedAurasByOperationMode(AuraEvaluatorOperationMode mode, bool expected)
        {
            using var items = new SourceCache<IEyeItem, string>(x => x.Id);
            var services = Fake.Create<IEyeSharedServices>(("ItemsById", items.AsObservableCache()));
            var first = Fake.Create<IAura>(("Id", "a1"), ("IsActive", (bool?) true));
            var second = Fake.Create<IAura>(("Id", "a2"), ("IsActive", (bool?) null));
            items.AddOrUpdate(new IEyeItem[] { first, second });
            using var evaluator = new AuraListStateEvaluator { DefaultEvaluatorIsActive = false, OperationMode = mode };
            evaluator.Context = Fake.Create<IEyeContext>(("EyeSharedServices", services));

            evaluator.AddAuraById("a1");
            evaluator.AddAuraById("a2");
            Assert.Equal(mode == AuraEvaluatorOperationMode.Any ? true : null, evaluator.IsActive);

            Fake.Set(second, "IsActive", (bool?) false);
            Assert.Equal(expected, evaluator.IsActive);
            Assert.Equal(2, evaluator.AuraEvaluators.Count);
        }

        [Fact]
        public void TheLifecycleProviderReplaysAppStarted()
        {
            var startedAt = new DateTime(2024, 1, 2, 3, 4, 5);
            var clock = Fake.Create<IClock>(("Now", startedAt));
            using var provider = new LifecycleEventsProvider(clock);

            var first = provider.Events.Take(1).Timeout(TimeSpan.FromSeconds(5)).Wait();

            Assert.True(first.IsOfType(LifecycleEventType.AppStarted));
            Assert.Equal(startedAt, first.Timestamp.DateTime);
        }
    }
}
