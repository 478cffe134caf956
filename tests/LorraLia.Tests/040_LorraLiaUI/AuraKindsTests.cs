using System;
using System.Diagnostics;
using System.IO;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.AdvancedAuras.Actions.SendToTelegram;
using LorraLia.AdvancedAuras.Actions.TextToSpeech;
using LorraLia.AdvancedAuras.Triggers.TelegramMessage;
using LorraLia.AdvancedAuras.Triggers.VolumeLevel;
using LorraLia.BehaviorTree.Nodes.Actions;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Nodes.Decorators;
using LorraLia.DefaultAuras.Actions.Delay;
using LorraLia.DefaultAuras.Actions.ExecuteAura;
using LorraLia.DefaultAuras.Actions.ExecuteMacro;
using LorraLia.DefaultAuras.Actions.ExecuteTree;
using LorraLia.DefaultAuras.Actions.LoadAura;
using LorraLia.DefaultAuras.Actions.PlaySound;
using LorraLia.DefaultAuras.Actions.WaitForAura;
using LorraLia.DefaultAuras.Actions.WinActivate;
using LorraLia.DefaultAuras.Triggers.AuraIsActive;
using LorraLia.DefaultAuras.Triggers.Default;
using LorraLia.DefaultAuras.Triggers.FileContains;
using LorraLia.DefaultAuras.Triggers.Lifecycle;
using LorraLia.DefaultAuras.Triggers.Timer;
using LorraLia.DefaultAuras.Triggers.WinActive;
using LorraLia.DefaultAuras.Triggers.WinExists;
using LorraLia.NetworkAuras.Actions.SendMessage;
using LorraLia.NetworkAuras.Triggers.MessageSubscription;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using LorraLia.Tests.Shared;
using LorraLia.Zenvato.Nodes;
using TordaLor.Modularity;
using TordaLor.UI;
using Unity;
using Xunit;

namespace LorraLia.Tests.UI;

/// <summary>
/// The trigger, action and node kinds that the aura parts register at the start, made from their saved properties.
/// </summary>
public class AuraKindsTests
{
    private static readonly HistoricalScheduler Scheduler = new(DateTimeOffset.Now);

    /// <summary>
    /// The start's container with what 049's WpfCommonRegistrations adds on Windows and which needs a WPF dispatcher:
    /// the named schedulers (here one the test moves by hand) and the delay selector.
    /// </summary>
    private static UnityContainer CreateContainer(IScheduler scheduler = null)
    {
        var container = StartContainer.Create();
        container.RegisterInstance(WellKnownSchedulers.Background, scheduler ?? Scheduler)
            .RegisterInstance(WellKnownSchedulers.UIIdle, scheduler ?? Scheduler)
            .RegisterType<IRandomPeriodSelector, RandomPeriodSelector>();
        return container;
    }

    private static T Create<T>(IUnityContainer container, IAuraProperties properties) where T : IAuraObject
    {
        return container.Resolve<IAuraObjectFactory>().CreateModel<T>(properties);
    }

    [Theory]
    [InlineData(typeof(EmptyAuraTriggerProperties), typeof(ComplexAuraTrigger))]
    [InlineData(typeof(DefaultTriggerProperties), typeof(DefaultTrigger))]
    [InlineData(typeof(TimerTriggerProperties), typeof(TimerTrigger))]
    [InlineData(typeof(FileContainsTriggerProperties), typeof(FileContainsTrigger))]
    [InlineData(typeof(LifecycleTriggerProperties), typeof(LifecycleTrigger))]
    [InlineData(typeof(AuraIsActiveTriggerProperties), typeof(AuraIsActiveTrigger))]
    [InlineData(typeof(WinExistsTriggerProperties), typeof(WinExistsTrigger))]
    [InlineData(typeof(WinActiveTriggerProperties), typeof(WinActiveTrigger))]
    [InlineData(typeof(DelayActionProperties), typeof(DelayActionViewModel))]
    [InlineData(typeof(ExecuteAuraActionProperties), typeof(ExecuteAuraActionViewModel))]
    [InlineData(typeof(ExecuteMacroActionProperties), typeof(ExecuteMacroActionViewModel))]
    [InlineData(typeof(ExecuteTreeActionProperties), typeof(ExecuteTreeActionViewModel))]
    [InlineData(typeof(PlaySoundActionProperties), typeof(PlaySoundActionViewModel))]
    [InlineData(typeof(WinActivateActionProperties), typeof(WinActivateActionViewModel))]
    [InlineData(typeof(LoadAuraActionProperties), typeof(LoadAuraAction))]
    [InlineData(typeof(WaitForAuraActionProperties), typeof(WaitForAuraAction))]
    [InlineData(typeof(TelegramSubscriptionTriggerProperties), typeof(TelegramSubscriptionTrigger))]
    [InlineData(typeof(VolumeLevelTriggerProperties), typeof(VolumeLevelTrigger))]
    [InlineData(typeof(SendToTelegramActionProperties), typeof(SendToTelegramAction))]
    [InlineData(typeof(TextToSpeechActionProperties), typeof(TextToSpeechAction))]
    [InlineData(typeof(MessageSubscriptionTriggerProperties), typeof(MessageSubscriptionTriggerViewModel))]
    [InlineData(typeof(SendMessageActionProperties), typeof(SendMessageActionViewModel))]
    [InlineData(typeof(KeyPressActionNodeProperties), typeof(KeyPressActionNode))]
    [InlineData(typeof(AlwaysSuccessNodeProperties), typeof(AlwaysSuccessNode))]
    [InlineData(typeof(AlwaysFailureNodeProperties), typeof(AlwaysFailureNode))]
    [InlineData(typeof(ParallelNodeProperties), typeof(ParallelNode))]
    [InlineData(typeof(RetryUntilSuccessfulNodeProperties), typeof(RetryUntilSuccessfulNode))]
    [InlineData(typeof(WaitNodeProperties), typeof(WaitNode))]
    public void EachKindIsMadeFromItsSavedProperties(Type propertiesType, Type modelType)
    {
        using var container = CreateContainer();
        var properties = (IAuraProperties) Activator.CreateInstance(propertiesType);

        using var model = Create<IAuraObject>(container, properties);

        Assert.IsType(modelType, model);
        Assert.IsType(propertiesType, model.Properties);
    }

    [Fact]
    public void TheDefaultTriggerTakesTheValueItIsLoadedWith()
    {
        using var container = CreateContainer();

        using var trigger = Create<IAuraTrigger>(container, new DefaultTriggerProperties { TriggerValue = true });

        Wait.Until(() => trigger.IsActive == true, "active after loading TriggerValue true");
        Assert.True(((DefaultTriggerProperties) trigger.Properties).TriggerValue);
    }

    [Fact]
    public void TheTimerActivatesAfterItsIntervalAndDeactivatesAfterItsActivePeriod()
    {
        var start = new DateTimeOffset(2024, 1, 1, 12, 0, 0, TimeSpan.Zero);
        var scheduler = new HistoricalScheduler(start);
        using var container = CreateContainer(scheduler);
        using var trigger = (TimerTrigger) Create<IAuraTrigger>(container, new TimerTriggerProperties { ActivationPeriod = TimeSpan.FromSeconds(5), DeactivationPeriod = TimeSpan.FromSeconds(2) });

        Wait.Until(() => trigger.IsActive == false, "inactive while the interval runs");
        scheduler.AdvanceBy(TimeSpan.FromSeconds(4));
        Assert.Null(trigger.TimerActivationTimestamp);

        scheduler.AdvanceBy(TimeSpan.FromSeconds(1));
        Wait.Until(() => trigger.IsActive == true, "active once the interval has passed");
        Assert.Equal(start.AddSeconds(5).LocalDateTime, trigger.TimerActivationTimestamp);

        scheduler.AdvanceBy(TimeSpan.FromSeconds(2));
        Wait.Until(() => trigger.IsActive == false, "inactive again after the active period");
    }

    [Fact]
    public void TheFileContainsTriggerFollowsTheTextOfItsFile()
    {
        var path = Path.Combine(Path.GetTempPath(), $"LorraLiaTests-{Guid.NewGuid():N}.log");
        File.WriteAllText(path, "boss spawned");
        try
        {
            using var container = CreateContainer();
            using var trigger = Create<IAuraTrigger>(container, new FileContainsTriggerProperties { TargetFilePath = path, EvaluatorExpression = "*boss*" });
            Wait.Until(() => trigger.IsActive == true, "active while the file holds the text");

            File.WriteAllText(path, "all quiet");
            Wait.Until(() => trigger.IsActive == false, "inactive once the file no longer holds it");
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void AFileContainsTriggerWithoutAFilePathStaysInactive()
    {
        using var container = CreateContainer();

        using var trigger = Create<IAuraTrigger>(container, new FileContainsTriggerProperties { TargetFilePath = string.Empty, EvaluatorExpression = "*" });

        Wait.Until(() => trigger.IsActive == false, "inactive without a file");
        Assert.Null(((FileContainsTriggerProperties) trigger.Properties).TargetFilePath);
    }

    [Fact]
    public void TheLifecycleTriggerIsActiveOnceASubscribedEventHasHappened()
    {
        using var container = CreateContainer();

        using var started = Create<IAuraTrigger>(container, new LifecycleTriggerProperties { EventNames = new[] { "AppStarted" } });
        using var closed = Create<IAuraTrigger>(container, new LifecycleTriggerProperties { EventNames = new[] { "AppClosed" } });

        Wait.Until(() => started.IsActive == true, "active: the start has happened");
        Wait.Until(() => closed.IsActive == false, "inactive: the program has not closed");
    }

    [Fact]
    public async Task TheDelayActionHoldsTheSequenceForItsLoadedDelay()
    {
        using var container = CreateContainer();
        using var action = Create<IAuraAction>(container, new DelayActionProperties { Delay = TimeSpan.FromSeconds(2) });

        var stopwatch = Stopwatch.StartNew();
        var execution = action.ExecuteAsync(default);
        await Task.Delay(100);
        Assert.False(execution.IsCompleted);
        Assert.True(action.IsBusy);

        await execution;
        Assert.True(stopwatch.Elapsed >= TimeSpan.FromMilliseconds(1990), $"returned after {stopwatch.ElapsedMilliseconds}ms");
        Assert.False(action.IsBusy);
    }

    [Fact]
    public async Task CancellingTheSequenceEndsTheWaitForAnAura()
    {
        using var container = CreateContainer();
        using var action = Create<IAuraAction>(container, new WaitForAuraActionProperties
        {
            EvaluatorProperties = AuraEvaluatorProperties.FromObsoleteAuraIds(new[] { "missing" }, AuraEvaluatorOperationMode.All),
            Timeout = TimeSpan.FromSeconds(30),
        });
        using var cancellation = new CancellationTokenSource(TimeSpan.FromMilliseconds(200));

        var stopwatch = Stopwatch.StartNew();
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => action.ExecuteAsync(cancellation.Token));

        Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(10), $"returned after {stopwatch.ElapsedMilliseconds}ms");
    }

    [Fact]
    public void ADelayActionWithoutADelayReturnsAtOnce()
    {
        using var container = CreateContainer();
        using var action = Create<IAuraAction>(container, new DelayActionProperties());

        Assert.True(action.ExecuteAsync(default).Wait(TimeSpan.FromSeconds(1)));
        Assert.False(action.IsBusy);
    }

    [Fact]
    public void TheTriggerGroupFollowsItsChildrenByCondition()
    {
        using var container = CreateContainer();
        using var group = (ComplexAuraTrigger) Create<IAuraTrigger>(container, new EmptyAuraTriggerProperties());
        group.ConditionType = AuraEvaluatorConditionType.AllActive;
        using var first = Create<IAuraTrigger>(container, new DefaultTriggerProperties { TriggerValue = true });
        using var second = (DefaultTrigger) Create<IAuraTrigger>(container, new DefaultTriggerProperties { TriggerValue = false });
        group.Add(first);
        group.Add(second);
        Wait.Until(() => group.IsActive == false, "inactive while one child is inactive");

        second.TriggerValue = true;
        Wait.Until(() => group.IsActive == true, "active once all children are active");
    }

    [Fact]
    public async Task AMessageSentToAChannelActivatesTheTriggersOfThatChannel()
    {
        using var container = CreateContainer();
        using var trigger = (MessageSubscriptionTriggerViewModel) Create<IAuraTrigger>(container, new MessageSubscriptionTriggerProperties { ChannelId = "room", ActivationText = "*boss*" });
        using var otherChannel = Create<IAuraTrigger>(container, new MessageSubscriptionTriggerProperties { ChannelId = "hall", ActivationText = "*boss*" });
        using var action = Create<IAuraAction>(container, new SendMessageActionProperties { ChannelId = "room", Text = "boss is up" });

        await action.ExecuteAsync(CancellationToken.None);

        Wait.Until(() => trigger.IsActive == true, "the trigger of the channel is active");
        Assert.Equal("boss is up", trigger.LastMessageText);
        Assert.Equal("room", Assert.Single(trigger.Messages.Items).ChannelId);
        Assert.NotEqual(true, otherChannel.IsActive);
    }

    [Fact]
    public void TheTelegramTriggerMatchesWithItsLoadedFilterAndSavesItBack()
    {
        using var container = CreateContainer();
        using var trigger = (TelegramSubscriptionTrigger) Create<IAuraTrigger>(container, new TelegramSubscriptionTriggerProperties
        {
            ActivationText = "alert*", ActivationIgnoreCase = true, DeactivationText = "ok", DeactivateAutomatically = true, ChatId = "42"
        });

        trigger.ActivationTextEvaluator.Text = "ALERT: boss";
        var saved = (TelegramSubscriptionTriggerProperties) trigger.Properties;

        Assert.True(trigger.ActivationTextEvaluator.IsMatch);
        Assert.Equal(("alert*", true, "ok", true, "42"), (saved.ActivationText, saved.ActivationIgnoreCase, saved.DeactivationText, saved.DeactivateAutomatically, saved.ChatId));
    }
}
