/*
 * Declares an empty abstract base joining ReactiveObjectWithProperties with
 * IConfigurableReactiveObject, adding no members itself.
 */
using System.Linq.Expressions;
using System.Reactive.Subjects;
using DynamicData;
using TordaLor.Modularity;
using ReactiveUI;

namespace TordaLor.Scaffolding
{
    /// <summary>
    /// TProperties must be versioned, validatable and have a public parameterless constructor.
    /// </summary>
    public abstract class ConfigurableReactiveObjectWithProperties<TProperties> : ReactiveObjectWithProperties<TProperties>, IConfigurableReactiveObject<TProperties>
        where TProperties : IPoeEyeConfigVersioned, IHasValidation, new()
    {
    }
}
