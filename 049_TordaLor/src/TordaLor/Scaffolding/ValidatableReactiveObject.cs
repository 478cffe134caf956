using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace TordaLor.Scaffolding;

/// <summary>
/// A reactive object that reports broken validation rules through INotifyDataErrorInfo; rules are
/// checked again whenever any property changes.
/// </summary>
public abstract class ValidatableReactiveObject<T> : DisposableReactiveObject, INotifyDataErrorInfo
    where T : ValidatableReactiveObject<T>
{
    private readonly List<(string PropertyName, Func<T, string> Validate)> rules = new();
    private readonly Dictionary<string, string[]> errors = new();

    protected ValidatableReactiveObject()
    {
        PropertyChanged += (_, args) =>
        {
            if (args.PropertyName != nameof(HasErrors))
            {
                Validate();
            }
        };
    }

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    public bool HasErrors => errors.Count > 0;

    public IEnumerable GetErrors(string propertyName)
    {
        return propertyName != null && errors.TryGetValue(propertyName, out var propertyErrors) ? propertyErrors : Array.Empty<string>();
    }

    /// <summary>
    /// The property's value is valid when isValid holds; otherwise message gives the error.
    /// </summary>
    protected void ValidationRule<TProperty>(Expression<Func<T, TProperty>> property, Func<TProperty, bool> isValid, Func<TProperty, string> message)
    {
        var propertyName = property.Body is MemberExpression member ? member.Member.Name : throw new ArgumentException($"Expected a property of {typeof(T)}: {property}");
        var getter = property.Compile();
        rules.Add((propertyName, x =>
        {
            var value = getter(x);
            return isValid(value) ? null : message(value);
        }));
        Validate();
    }

    private void Validate()
    {
        var hadErrors = HasErrors;
        var current = rules
            .Select(x => (x.PropertyName, Error: x.Validate((T)this)))
            .Where(x => x.Error != null)
            .GroupBy(x => x.PropertyName)
            .ToDictionary(x => x.Key, x => x.Select(y => y.Error).ToArray());
        var changed = errors.Keys.Union(current.Keys)
            .Where(x => !errors.TryGetValue(x, out var before) || !current.TryGetValue(x, out var after) || !before.SequenceEqual(after))
            .ToArray();
        errors.Clear();
        foreach (var pair in current)
        {
            errors[pair.Key] = pair.Value;
        }

        foreach (var propertyName in changed)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        if (hadErrors != HasErrors)
        {
            RaisePropertyChanged(nameof(HasErrors));
        }
    }
}
