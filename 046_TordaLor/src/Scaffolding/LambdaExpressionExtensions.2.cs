/*
 * Returns the name of the member a lambda reads, such as "Title" for x => x.Title; any other body,
 * including a conversion-wrapped access, throws ArgumentException.
 */
using System;
using System.Linq.Expressions;

namespace TordaLor.Scaffolding;

internal static class LambdaExpressionExtensions
{
    private static MemberExpression GetMemberInfoInternal(this LambdaExpression expression)
    {
        if (expression.Body is not MemberExpression memberExpression)
        {
            throw new ArgumentException("Action must only contain member expression.");
        }

        return memberExpression;
    }

    public static string GetMemberName(this LambdaExpression expression)
    {
        return expression.GetMemberInfoInternal().Member.Name;
    }
}
