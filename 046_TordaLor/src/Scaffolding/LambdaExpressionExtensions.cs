/*
 * Gets the member name from a lambda whose body is a member access: x => x.Name gives "Name".
 */
using System;
using System.Linq.Expressions;

namespace TordaLor.Scaffolding
{
    internal static class LambdaExpressionExtensions
    {
        private static MemberExpression GetMemberExpression(this LambdaExpression expression)
        {
            // A conversion-wrapped body, such as a boxed value-type property, fails this check.
            if (!(expression.Body is MemberExpression memberExpression))
            {
                throw new ArgumentException("Body is not a MemberExpression");
            }

            return memberExpression;
        }

        public static string GetMemberName(this LambdaExpression expression)
        {
            var memberExpression = expression.GetMemberExpression();
            return memberExpression.Member.Name;
        }
    }
}
