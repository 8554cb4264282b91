/*
 * Builds a non-generic IComparer for a list that mixes data rows with group header rows. Each
 * SortDefinition becomes a compiled expression-tree delegate that casts both objects to the sort
 * type, reads one property and calls that definition's typed comparer. The delegates are chained
 * so that the first non-zero result decides the order. ComparerFuncWrapper then orders headers
 * against headers and against rows, so that each row sorts after the header of its own group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace Obrotro.Console.CommonControls.ListControls
{
    public static class ComparerGenerator
    {
        /// <summary>
        /// The order of sortDefinitions sets priority. With Name then Age, rows with an equal Name
        /// fall through to Age. If the list is empty or every comparer returns 0, FirstOrDefault
        /// yields 0 and the items count as equal. The direction and propertyName arguments affect
        /// only header comparisons, because each definition negates its own row result.
        /// </summary>
        public static IComparer Generate(IList<SortDefinition> sortDefinitions, ListSortDirection direction, Type sortOnType, string propertyName)
        {
            // create a list of functions having the comparer values in their closures
            // these functions take two object params and have the types cast in their bodies and compare them
            var sortFuncs = (from sortDefinition in sortDefinitions
                             select Generate(sortDefinition, sortOnType)).ToList(); // individual compare of items
                                                    
            // calls all sortFuncs, and returns the first non-zero result
            Func<object, object, int> resultSortFunc = (x, y) =>
                {
                    // Select is lazy, so later comparers are not called once one returns non-zero.
                    return (from sortFunc in sortFuncs
                            select sortFunc(x, y)).FirstOrDefault(result => result != 0);
                };

            return new ComparerFuncWrapper(resultSortFunc, direction, propertyName);
        }

        // returns function func(x, y) => sortDefinition.Comparer((SortOnType)x.FieldName, (SortOnType)y.FieldName)
        static Func<object, object, int> Generate(SortDefinition sortDefinition, Type sortOnType)
        {
            // FieldName must name a public instance property of sortOnType.
            var sortOnField = sortOnType.GetProperty(sortDefinition.FieldName);
            var icomparerOfPropertyType = typeof(IComparer<>).MakeGenericType(sortOnField.PropertyType);
            // The check matches the exact constructed interface. For a string property the
            // Comparer must implement IComparer<string>, and a comparer declared only for another
            // type is rejected here.
            if (!sortDefinition.Comparer.GetType().GetInterfaces().Contains(icomparerOfPropertyType))
            {
                throw new System.ArgumentException("sortDefinitions compairer does not contain iComparerOfPropertyType");
            }

            var xParameter = Expression.Parameter(typeof(object), "x");
            var yParameter = Expression.Parameter(typeof(object), "y");
            var xAs = Expression.Convert(xParameter, sortOnType);
            var yAs = Expression.Convert(yParameter, sortOnType);
            var memberExpressionOfXField = Expression.Property(xAs, sortOnField);
            var memberExpressionOfYField = Expression.Property(yAs, sortOnField);
            var comparerExpression = Expression.Constant(sortDefinition.Comparer); // store the sortCompare func as an ast constant
            // IComparer<T> declares exactly one method, so Single finds Compare.
            var compareMethod = icomparerOfPropertyType.GetMethods().Single();  //MethodInfo for IComparer<T>.Compare
            var comapreExpression = Expression.Call(comparerExpression, compareMethod, memberExpressionOfXField, memberExpressionOfYField);
            // A Descending definition flips its own result. For example, a Compare result of 1
            // becomes -1, so larger values come first.
            var markedForNegation = sortDefinition.Direction == ListSortDirection.Descending
                                         ? Expression.Negate(comapreExpression)
                                         : (Expression)comapreExpression;
            // Compiling once here means each comparison calls a ready delegate instead of using
            // reflection per call.
            var methodBody = Expression.Lambda<Func<object, object, int>>(markedForNegation, xParameter, yParameter);
            // the above lambda = func(x, y) => sortDefinition.Comparer((SortOnType)x.FieldName, (SortOnType)y.FieldName)
            var method = methodBody.Compile();
            return method;
        }

        /// <summary>
        /// Adapts the chained delegate to IComparer and adds the header placement rules.
        /// propertyName selects which group header a row is matched against.
        /// </summary>
        class ComparerFuncWrapper : IComparer
        {
            private readonly Func<object, object, int> _func;
            private readonly ListSortDirection _direction;
            private readonly string _propertyName;

            public ComparerFuncWrapper(Func<object, object, int> func, ListSortDirection direction, string propertyName)
            {
                _func = func;
                _direction = direction;
                _propertyName = propertyName;
            }

            public int Compare(object x, object y)
            {
                var xAsHeader = x as IGroupHeader;
                var yAsHeader = y as IGroupHeader;
                int comparisonResult;
                if (xAsHeader != null && yAsHeader != null)
                {
                    comparisonResult = xAsHeader.CompareTo(yAsHeader);
                    // Two headers compare directly, negated when the overall direction is
                    // Descending.
                    return _direction == ListSortDirection.Descending ? -comparisonResult : comparisonResult;
                }
                if (xAsHeader == null && yAsHeader == null)
                {
                    // Two rows use the chained delegate, whose direction is already applied per
                    // definition.
                    return _func(x, y);
                }
                if (xAsHeader != null)
                {
                    var yAsGroupable = y as ICanBeGrouped;
                    // An equal result means the row belongs to this header's group. Returning -1
                    // keeps the header before its rows even for a Descending sort.
                    comparisonResult = xAsHeader.CompareTo(yAsGroupable.GetGroupHeader(_propertyName));
                    if (comparisonResult == 0)
                    {
                        return -1;
                    }
                    return _direction == ListSortDirection.Descending ? -comparisonResult : comparisonResult;
                }
                var xAsGroupable = x as ICanBeGrouped;
                comparisonResult = xAsGroupable.GetGroupHeader(_propertyName).CompareTo(yAsHeader);
                if (comparisonResult == 0)
                {
                    // This mirrors the case above. A row equal to its own header sorts after it,
                    // so 1 is returned and the direction is not applied.
                    return 1;
                }
                return _direction == ListSortDirection.Descending ? -comparisonResult : comparisonResult;
            }
        }
    }
}
