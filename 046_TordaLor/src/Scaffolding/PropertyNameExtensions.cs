/*
 * Returns the name of the member a lambda's body accesses, such as "Name" for x => x.Name, and
 * throws ArgumentException for any other body.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace TordaLor.Scaffolding;

internal static class PropertyNameExtensions
{
    private static MemberExpression GetMemberExpression(this LambdaExpression property)
    {
        // A body wrapped in a conversion, such as a value-type property boxed to object, is a
        // UnaryExpression rather than a MemberExpression, so it throws here.
        if (!(property.Body is MemberExpression memberExpression)) {throw new ArgumentException("Passed in expression is not member expression and cannot be converted to PropertyInfo");}
        return memberExpression;
    }

    public static string GetMemberName(this LambdaExpression property)
    {
        // Member may be a field as well as a property, so field names are returned the same way.
        return property.GetMemberExpression().Member.Name;
    }
}
