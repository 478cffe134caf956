using System;

namespace TordaLor.Blazor.Services;

/// <summary>
/// Finds the Blazor view registered for a data context; components inject it.
/// </summary>
public interface IBlazorViewRepository
{
    /// <summary>
    /// The view of the data context type (or of the nearest base type or interface that has one) under the given
    /// key (null: the view without a key); null when there is none.
    /// </summary>
    Type FindViewType(Type dataContextType, string viewTypeKey = null);

    /// <summary>
    /// Adds a view by hand, also one marked IsForManualRegistrationOnly.
    /// </summary>
    void RegisterViewType(Type viewType);
}
