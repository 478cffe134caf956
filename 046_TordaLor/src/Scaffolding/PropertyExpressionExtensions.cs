/*
 * Gets the member name from a lambda whose body is a direct member access, such as x => x.Name
 * giving "Name".
 */
using System;
using System.Linq.Expressions;

namespace TordaLor.Scaffolding;

internal static class PropertyExpressionExtensions
{
    private static MemberExpression GetMemberExpression(this LambdaExpression expression)
    {
        // Only a MemberExpression body is accepted; a conversion-wrapped or method-call body
        // throws ArgumentException.
        if (!(expression.Body is MemberExpression memberExpression))
        {
            throw new ArgumentException(ResourceStrings.GetString(21352));
        }
        return memberExpression;
    }

    public static string GetMemberName(this LambdaExpression expression)
    {
        return expression.GetMemberExpression().Member.Name;
    }
}
