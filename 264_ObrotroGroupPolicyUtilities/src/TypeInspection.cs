/*
 * Turns a lambda such as () => item.Count into the name of the member it reads, here "Count", so
 * keys can be written without string literals.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace Obrotro.GroupPolicy.Utilities
{
    public static class TypeInspection
    {
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "It's just the way that Expressions work")]
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "LambdaExpression is too generic and will fail with any other signature than that provided")]
        public static string NameOf<T>(Expression<Func<T>> expr)
        {
            var member = expr.Body as MemberExpression;

            // A method call, constant or conversion as the body is not a MemberExpression and
            // throws; a field access passes, just like a property.
            if (member == null)
            {
                throw new ArgumentException("Expression must refer to a property", "expr");
            }

            return member.Member.Name;
        }
    }
}
