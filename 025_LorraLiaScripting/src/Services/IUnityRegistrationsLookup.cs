/*
 * Exposes container registrations and reports whether a type is registered as a singleton.
 */
using System.Collections.Generic;
using Unity;

namespace LorraLia.Scripting.Services;

public interface IUnityRegistrationsLookup
{
    IEnumerable<IContainerRegistration> Registrations { get; }
    bool IsSingleton<T>();
}
