using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Reflection;

namespace Obrotro.GroupPolicy.Utilities
{
    /// <summary>
    /// Given an expression, will search the expression for any referenced PropertyDescriptors.  Useful when
    /// evaluating which properties should raise specific events (e.g., the INPC events) in dependencies like HasErrorsWarningsEvaluator.
    /// </summary>
    /// 
    /// <remarks>
    /// This class inherits the framework's ExpressionVisitor (public since .NET 4), which dispatches each node kind to its
    /// own Visit method; member accesses arrive in VisitMember.
    /// </remarks>
    public class PropertyDescriptorDependencyVisitor : ExpressionVisitor
    {
        /// <summary>
        /// Constructs a property descriptor dependency visitor for the given expression.
        /// </summary>
        /// <param name="exp">The expression to analyze for referenced properties.</param>
        public PropertyDescriptorDependencyVisitor(Expression exp)
        {
            // Filled before Visit runs, because VisitMemberAccess adds to it during the walk
            // inside this constructor.
            ReferencedProperties = new Collection<MemberExpression>();

            // The whole analysis runs here; once construction ends, ReferencedProperties holds
            // every match.
            Visit(exp);
        }

        /// <summary>
        /// Overrides the VisitMemberAccess so that we can catch any fields or properties that are referenced
        /// within the expression.
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        protected override Expression VisitMember(MemberExpression m)
        {
            // Only members read from a parameter or from another member access are kept, so in
            // x.A.B both A and B are recorded, while static members and members of constants are
            // skipped. A static member has a null Expression, so that is checked before its NodeType.
            if ((m.Expression != null) && ((m.Expression.NodeType == ExpressionType.MemberAccess) || (m.Expression.NodeType == ExpressionType.Parameter))) // Handle things like X.Y.Z
            {
                // Fields get past the check above but are not recorded; only properties count as
                // dependencies.
                if ((m.Member.MemberType & MemberTypes.Property) != 0)
                    ReferencedProperties.Add(m);
            }

            // Calls the base so that nested accesses (the inner parts of X.Y.Z) are visited too;
            // without it only the outermost member would be seen.
            return base.VisitMember(m);
        }

        /// <summary>
        /// Provides the collection that contains references to all the properties that this visitor found.
        /// </summary>
        public Collection<MemberExpression> ReferencedProperties { get; private set; }
    }
}
