using System.Drawing;
using System.Reflection;
using DynamicData;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Triggers;
using PInvoke;
using TordaLor.Native;

namespace LorraLia.Tests.Shared
{
    internal static class Wait
    {
        public static void Until(Func<bool> condition, string description)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException($"Timed out waiting for {description}");
                }
                Thread.Sleep(20);
            }
        }
    }

    /// <summary>
    /// A trigger whose source value the test pushes.
    /// </summary>
    internal sealed class TestTrigger : LegacyAuraTriggerBase<EmptyAuraTriggerProperties>
    {
        public void Push(bool? value) => OnTrigger(value);
    }

    public sealed record TestAuraProperties : AuraPropertiesBase
    {
        public string Label { get; set; }

        public override int Version { get; set; } = 1;
    }

    public sealed class TestAuraObject : AuraObjectBase<TestAuraProperties>
    {
        private int value;

        [AuraProperty]
        public int Value
        {
            get => value;
            set => RaiseAndSetIfChanged(ref this.value, value);
        }

        public string Label { get; set; }

        protected override void VisitLoad(TestAuraProperties source) => Label = source.Label;

        protected override void VisitSave(TestAuraProperties target) => target.Label = Label;
    }

    public sealed record TestActionProperties : AuraActionPropertiesBase
    {
        public override int Version { get; set; } = 1;
    }

    internal sealed class RecordingAction : AuraActionBase<TestActionProperties>
    {
        private readonly List<string> log;
        private readonly Action onExecute;

        public RecordingAction(string name, List<string> log, Action onExecute = null)
        {
            Name = name;
            this.log = log;
            this.onExecute = onExecute;
        }

        protected override Task ExecuteInternal(CancellationToken cancellationToken)
        {
            log.Add(Name);
            onExecute?.Invoke();
            return Task.CompletedTask;
        }
    }

    internal sealed class TestComplexAction : ComplexAuraAction<TestActionProperties>
    {
    }

    /// <summary>
    /// Context whose shared services know only the models added to ModelsById.
    /// </summary>
    public class TestContextProxy : DispatchProxy
    {
        public SourceCache<IAuraObject, string> Models { get; } = new(x => x.Id);

        public static IEyeContext Create(params IAuraObject[] models)
        {
            var context = DispatchProxy.Create<IEyeContext, TestContextProxy>();
            var services = DispatchProxy.Create<IEyeSharedServices, TestContextProxy>();
            var proxy = (TestContextProxy) (object) context;
            proxy.services = services;
            ((TestContextProxy) (object) services).Models.AddOrUpdate(models);
            return context;
        }

        private IEyeSharedServices services;

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            return targetMethod.Name switch
            {
                "get_EyeSharedServices" => services,
                "get_ModelsById" => Models.AsObservableCache(),
                _ => throw new NotSupportedException(targetMethod.Name)
            };
        }
    }

    internal sealed record TestWindow(string Title, string ProcessName) : IWindowHandle
    {
        public IntPtr Handle => new(1);
        public int ProcessId => 1;
        public string CommandLine => ProcessName;
        public Rectangle WindowBounds => Rectangle.Empty;
        public User32.WindowStylesEx WindowStylesEx => default;
        public bool IsVisible => true;
        public bool IsIconic => false;
    }
}
