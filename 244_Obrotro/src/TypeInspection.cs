using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace Obrotro
{
    /// <summary>
    ///     Provides access to simple methods for type/member inspection.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    public static class TypeInspection
    {
        /// <summary>
        ///     Retreives the name of a named property.
        /// </summary>
        /// <typeparam name="T">The type of the overload to match.</typeparam>
        /// <param name="expr">The type to inspect.</param>
        /// <returns>The string name of the property.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures",
            Justification = "It's just the way that Expressions work")]
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters",
            Justification = "LambdaExpression is too generic and will fail with any other signature than that provided")]
        public static string NameOf<T>(Expression<Func<T>> expr)
        {
            // Only a direct member access counts. A method call, a constant, or a boxing Convert
            // wrapped around the member gives a non-member body and throws.
            var body = expr.Body as MemberExpression;
            if (body == null)
            {
                throw new ArgumentException("Expression must refer to a property", "expr");
            }

            // Any member name is accepted, including a field's, and the declaring type is not
            // checked.
            return body.Member.Name;
        }
    }
}
