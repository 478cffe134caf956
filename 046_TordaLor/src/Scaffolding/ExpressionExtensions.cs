/*
 * Reads the name of the member a lambda's body accesses; for example, x => x.Title gives "Title".
 */
using System;
using System.Linq.Expressions;

namespace TordaLor.Scaffolding
{
    internal static class ExpressionExtensions
    {
        private static MemberExpression GetMemberExpression(this LambdaExpression expression)
        {
            // Only a bare member access is accepted. A body such as x => (object)x.Count is a
            // Convert node, not a MemberExpression, so it throws ArgumentException.
            if (!(expression.Body is MemberExpression memberExpression))
            {
                throw new ArgumentException(ResourceStrings.GetString(16773));
            }

            return memberExpression;
        }

        public static string GetMemberName(this LambdaExpression expression)
        {
            return expression.GetMemberExpression().Member.Name;
        }
    }
}
