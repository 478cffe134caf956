using System;
using System.Linq.Expressions;
using System.Reflection;

namespace TordaLor.UI;

/// <summary>
/// Sets a property of an element found at run time, e.g.
/// PropertyBinder.For(node).ElementOfType&lt;ContentControl&gt;().Property&lt;object&gt;(x => x.Content).Set(value).
/// </summary>
public static class PropertyBinder
{
    public static ElementBinder For(object element)
    {
        return new ElementBinder(element);
    }

    public sealed class ElementBinder
    {
        private readonly object element;

        internal ElementBinder(object element)
        {
            this.element = element;
        }

        /// <summary>
        /// Throws when the element is null or not a T.
        /// </summary>
        public TypedElementBinder<T> ElementOfType<T>() where T : class
        {
            return element is T typed
                ? new TypedElementBinder<T>(typed)
                : throw new InvalidCastException($"Expected element of type {typeof(T)}, got {element?.GetType().ToString() ?? "null"}");
        }
    }

    public sealed class TypedElementBinder<T> where T : class
    {
        private readonly T element;

        internal TypedElementBinder(T element)
        {
            this.element = element;
        }

        public PropertySetter<T, TValue> Property<TValue>(Expression<Func<T, TValue>> property)
        {
            var member = (property.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : property.Body) as MemberExpression;
            if (member?.Member is not PropertyInfo propertyInfo || member.Expression != property.Parameters[0])
            {
                throw new ArgumentException($"Expected a property of {typeof(T)}: {property}");
            }

            return new PropertySetter<T, TValue>(element, propertyInfo);
        }
    }

    public sealed class PropertySetter<T, TValue>
    {
        private readonly T element;
        private readonly PropertyInfo property;

        internal PropertySetter(T element, PropertyInfo property)
        {
            this.element = element;
            this.property = property;
        }

        public void Set(TValue value)
        {
            property.SetValue(element, value);
        }
    }
}
