/*
 * Lets the path walker treat any IList as a directory whose children are named by one-based
 * position, and lets a child be edited through that position. ResolvePath emits the list and
 * resolves each selected element as an unknown object. ExternalObject gives each element an output
 * form with a settable Index. The Insert, Replace and Move helpers change the list and convert
 * values to its element type.
 */
using Obrotro.GroupPolicy.Utilities;

using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

namespace Obrotro.GroupPolicy.PowerShellProvider.PathWalking
{
    static internal class ListExtensions
    {
        public static void ResolvePath(this IList list, string parentPath, string name, Queue<string> path, ModelVisitor visitor)
        {
            var newParentPath = Path.Combine(parentPath, name);

            if (path.Count == 0)
            {
                Utilities.Process(parentPath, name, visitor, list, (object)new ActualResult<string, IList>(name, list));

                if (!visitor.Recurse)
                    return;

                path.Enqueue("*");
            }

            // Each element is named by its one-based position and carries its zero-based index,
            // boxed, as the value. For example, the third element is named "3" and yields 2.
            var items = path.Filter(list.Cast<object>().Select((o, index) => new KeyValuePair<string, object>(ExternalIndex(index), index)));

            foreach (int index in items)
                Utilities.ResolveUnknownObject(list[index], list.ExternalObject(index), newParentPath, ExternalIndex(index), path, visitor);
        }

        #region Special Items

        public static object ExternalObject(this IList list, int index)
        {
            var child = list[index];
            var type = child == null ? list.GetValueType() : child.GetType();

            // Nulls and ignored types are wrapped in a ListItem<T> built through its non-public
            // (IList, T) constructor. When the child is null, T is taken from the list's element
            // type.
            if (child == null || Utilities.IsIgnoredType(type))
            {
                return
                    typeof(ListItem<>).MakeGenericType(type)
                        .GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(IList), type }, null)
                        .Invoke(new[] { list, child });
            }

            // Other children get an attached Index property: reading it gives the current
            // one-based position, and writing it moves the item.
            return
                child.AttachProperty("Index", () => list.IndexOf(child) + 1, MoveItemAction(list, child));
        }

        public static int InsertPSObject(this IList list, int newIndex, object child)
        {
            var item = Convert(list, child);

            // Out-of-range positions are clamped: a negative one inserts at the front, and one at
            // or past Count appends. For example, with three items, newIndex 7 adds at position 3,
            // which is the value returned.
            if (newIndex < 0)
            {
                list.Insert(0, item);
            }
            else
                if (newIndex >= list.Count)
                {
                    list.Add(item);
                }
                else
                {
                    list.Insert(newIndex, item);
                }

            return list.IndexOf(item);
        }

        public static void ReplacePSObject(this IList list, string index, object child)
        {
            var location = InternalIndex(index);

            // For a list of three: "0" gives -1 and inserts at the front, "5" gives 4 and appends,
            // and "2" overwrites element 1.
            if (location < 0 || location >= list.Count)
            {
                InsertPSObject(list, location, child);
            }
            else
            {
                list[location] = Convert(list, child);
            }
        }

        #endregion
        #region Index Conversion

        internal static Action<int> MoveItemAction(IList list, object child)
        {
            return newIndex =>
                {
                    // The new index arrives one-based. For example, moving element 0 to position 3
                    // gives 2: the item is removed, then inserted at 2 through InsertPSObject,
                    // which converts it and clamps the position.
                    newIndex -= 1;

                    var oldIndex = list.IndexOf(child);

                    if (oldIndex == newIndex)
                        return;

                    if (oldIndex < 0)
                    {
                        list.Insert(newIndex, child);
                        return;
                    }
                    
                    list.RemoveAt(oldIndex);
                    list.InsertPSObject(newIndex, child);
                };
        }

        public static string ExternalIndex(this int i)
        {
            return (i + 1).ToString(CultureInfo.CurrentUICulture);
        }

        public static int InternalIndex(this string i)
        {
            return Utilities.Convert<int>(i) - 1;
        }
        #endregion
        #region Value Conversion

        public static Type GetValueType(this IList list)
        {
            // The element type is the list type's sole generic argument, such as string for
            // List<string>. A non-generic list gives object.
            return list.GetType().GetGenericArguments().SingleOrDefault() ?? typeof(object);
        }

        private static object Convert(IList list, object child)
        {
            return Utilities.Convert(list.GetValueType(), child);
        }
        #endregion
    }
}
