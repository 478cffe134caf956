/*
 * Per-type lookup of bindable properties: all of them for a type, or one by path.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace LorraLia.Shared.Bindings;

public interface IBindablePropertyRepository
{
    BindablePropertyInfo GetPropertyOrDefault(Type parentType, string propertyPath);
    IReadOnlyList<BindablePropertyInfo> GetProperties(Type parentType);
}
