// Stand-in for PropertyBinder (not served): Binder<T> holds rules declared once per type; Attach
// applies them to one object, assigns each target at once and again whenever a property along a
// member chain read by the rule (x.A.B...) raises PropertyChanged, or the collection it ends on
// changes. A null met along a chain gives the default value.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace PropertyBinder;

public sealed class Binder<TContext> where TContext : class
{
    private readonly List<IRule> rules = new();

    public RuleBuilder<TValue> Bind<TValue>(Expression<Func<TContext, TValue>> source)
    {
        return new RuleBuilder<TValue>(this).AddBranch(null, source);
    }

    public RuleBuilder<TValue> BindIf<TValue>(Expression<Func<TContext, bool>> condition, Expression<Func<TContext, TValue>> source)
    {
        return new RuleBuilder<TValue>(this).AddBranch(condition, source);
    }

    public IDisposable Attach(TContext context)
    {
        IRule[] snapshot;
        lock (rules)
        {
            snapshot = rules.ToArray();
        }

        var attachments = snapshot.Select(x => x.Attach(context)).ToArray();
        return new Disposer(() =>
        {
            foreach (var attachment in attachments)
            {
                attachment.Dispose();
            }
        });
    }

    private void Add(IRule rule)
    {
        lock (rules)
        {
            rules.Add(rule);
        }
    }

    private interface IRule
    {
        IDisposable Attach(TContext context);
    }

    public sealed class RuleBuilder<TValue>
    {
        private readonly Binder<TContext> owner;
        private readonly List<(Func<TContext, bool> Condition, Func<TContext, TValue> Source)> branches = new();
        private readonly List<MemberInfo[]> chains = new();

        internal RuleBuilder(Binder<TContext> owner)
        {
            this.owner = owner;
        }

        public RuleBuilder<TValue> ElseIf(Expression<Func<TContext, bool>> condition, Expression<Func<TContext, TValue>> source)
        {
            return AddBranch(condition, source);
        }

        public RuleBuilder<TValue> Else(Expression<Func<TContext, TValue>> source)
        {
            return AddBranch(null, source);
        }

        /// <summary>
        /// Also re-applies the rule when a member the expression reads changes (for sources whose reads the
        /// chains cannot see, such as a method call).
        /// </summary>
        public RuleBuilder<TValue> WithDependency<TDependency>(Expression<Func<TContext, TDependency>> dependency)
        {
            chains.AddRange(MemberChains.Collect(dependency));
            return this;
        }

        /// <summary>
        /// Assigns the value to the member the expression names, e.g. x => x.Name or x => x.Child.Name.
        /// </summary>
        public void To(Expression<Func<TContext, TValue>> target)
        {
            var path = MemberChains.GetChain(target.Body, target.Parameters[0]) ?? throw new ArgumentException($"Target must be a member of the bound object: {target}");
            if (path.Length == 0)
            {
                throw new ArgumentException($"Target must be a member of the bound object: {target}");
            }

            To((context, value) => MemberChains.Assign(context, path, value));
        }

        public void To(Action<TContext, TValue> action)
        {
            owner.Add(new Rule<TValue>(branches.ToArray(), chains.ToArray(), action));
        }

        internal RuleBuilder<TValue> AddBranch(Expression<Func<TContext, bool>> condition, Expression<Func<TContext, TValue>> source)
        {
            if (condition != null)
            {
                chains.AddRange(MemberChains.Collect(condition));
            }

            chains.AddRange(MemberChains.Collect(source));
            branches.Add((condition?.Compile(), source.Compile()));
            return this;
        }
    }

    private sealed class Rule<TValue> : IRule
    {
        private readonly (Func<TContext, bool> Condition, Func<TContext, TValue> Source)[] branches;
        private readonly MemberInfo[][] chains;
        private readonly Action<TContext, TValue> assign;

        public Rule((Func<TContext, bool>, Func<TContext, TValue>)[] branches, MemberInfo[][] chains, Action<TContext, TValue> assign)
        {
            this.branches = branches;
            this.chains = chains;
            this.assign = assign;
        }

        public IDisposable Attach(TContext context)
        {
            return new Attachment(this, context);
        }

        private TValue Evaluate(TContext context)
        {
            try
            {
                foreach (var (condition, source) in branches)
                {
                    if (condition == null || condition(context))
                    {
                        return source(context);
                    }
                }

                return default;
            }
            catch (NullReferenceException)
            {
                return default;
            }
        }

        private sealed class Attachment : IDisposable
        {
            private readonly Rule<TValue> rule;
            private readonly TContext context;
            private readonly List<Action> unsubscribe = new();
            private bool disposed;

            public Attachment(Rule<TValue> rule, TContext context)
            {
                this.rule = rule;
                this.context = context;
                Refresh();
            }

            public void Dispose()
            {
                lock (unsubscribe)
                {
                    disposed = true;
                    Unsubscribe();
                }
            }

            private void Refresh()
            {
                lock (unsubscribe)
                {
                    if (disposed)
                    {
                        return;
                    }

                    Unsubscribe();
                    foreach (var chain in rule.chains)
                    {
                        Subscribe(chain);
                    }

                    try
                    {
                        rule.assign(context, rule.Evaluate(context));
                    }
                    catch (Exception e)
                    {
                        Binder.Report(context, e);
                    }
                }
            }

            private void Subscribe(MemberInfo[] chain)
            {
                object current = context;
                foreach (var member in chain)
                {
                    if (current == null)
                    {
                        return;
                    }

                    if (current is INotifyPropertyChanged notifier)
                    {
                        var name = member.Name;
                        PropertyChangedEventHandler handler = (_, args) =>
                        {
                            if (string.IsNullOrEmpty(args.PropertyName) || args.PropertyName == name)
                            {
                                Refresh();
                            }
                        };
                        notifier.PropertyChanged += handler;
                        unsubscribe.Add(() => notifier.PropertyChanged -= handler);
                    }

                    current = MemberChains.GetValue(current, member);
                }

                if (current is INotifyCollectionChanged collection)
                {
                    NotifyCollectionChangedEventHandler handler = (_, _) => Refresh();
                    collection.CollectionChanged += handler;
                    unsubscribe.Add(() => collection.CollectionChanged -= handler);
                }
            }

            private void Unsubscribe()
            {
                foreach (var action in unsubscribe)
                {
                    action();
                }

                unsubscribe.Clear();
            }
        }
    }

    private sealed class Disposer : IDisposable
    {
        private Action action;

        public Disposer(Action action)
        {
            this.action = action;
        }

        public void Dispose()
        {
            System.Threading.Interlocked.Exchange(ref action, null)?.Invoke();
        }
    }
}

internal static class MemberChains
{
    /// <summary>
    /// Every member chain rooted at the lambda's parameter, e.g. x.A.B gives [A, B]; casts along a
    /// chain are looked through.
    /// </summary>
    public static IEnumerable<MemberInfo[]> Collect(LambdaExpression lambda)
    {
        var collector = new ChainCollector(lambda.Parameters[0]);
        collector.Visit(lambda.Body);
        return collector.Chains;
    }

    public static MemberInfo[] GetChain(Expression expression, ParameterExpression root)
    {
        switch (expression)
        {
            case ParameterExpression parameter when parameter == root:
                return Array.Empty<MemberInfo>();
            case UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked or ExpressionType.TypeAs } unary:
                return GetChain(unary.Operand, root);
            case MemberExpression { Expression: not null } member:
                var inner = GetChain(member.Expression, root);
                return inner?.Append(member.Member).ToArray();
            default:
                return null;
        }
    }

    public static object GetValue(object owner, MemberInfo member)
    {
        if (owner == null || member.DeclaringType?.IsInstanceOfType(owner) == false)
        {
            return null;
        }

        return member switch
        {
            PropertyInfo property => property.GetValue(owner),
            FieldInfo field => field.GetValue(owner),
            _ => null
        };
    }

    public static void Assign(object context, MemberInfo[] path, object value)
    {
        var owner = context;
        foreach (var member in path.Take(path.Length - 1))
        {
            owner = GetValue(owner, member);
            if (owner == null)
            {
                return;
            }
        }

        switch (path[^1])
        {
            case FieldInfo field:
                field.SetValue(owner, value);
                break;
            case PropertyInfo property:
                var setter = property.GetSetMethod(true) ?? property.DeclaringType?.GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetSetMethod(true);
                if (setter == null)
                {
                    throw new InvalidOperationException($"Property {property.DeclaringType}.{property.Name} has no setter");
                }

                setter.Invoke(owner, new[] { value });
                break;
        }
    }

    private sealed class ChainCollector : ExpressionVisitor
    {
        private readonly ParameterExpression root;

        public ChainCollector(ParameterExpression root)
        {
            this.root = root;
        }

        public List<MemberInfo[]> Chains { get; } = new();

        protected override Expression VisitMember(MemberExpression node)
        {
            var chain = GetChain(node, root);
            if (chain != null)
            {
                Chains.Add(chain);
                return node;
            }

            return base.VisitMember(node);
        }
    }
}
