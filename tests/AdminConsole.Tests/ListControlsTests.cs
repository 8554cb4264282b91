/*
 * The tests build Server items and Header group headers of their own and hand them to the
 * console's ComparerGenerator and ListViewFilter, then check the console's TwoWayDictionary and
 * editable properties directly. A Server prints as its name plus its load and a header prints as
 * its name alone, and the sort assertion compares these strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obrotro.Console.Common;
using Obrotro.Console.Common.StateManagement;
using Obrotro.Console.CommonControls.ListControls;
using Xunit;

namespace AdminConsole.Tests
{
    /// <summary>
    /// Sorting and filtering of the Obrotro list view's items, with group headers among them, and the
    /// console's common collections and editable properties behind the lists.
    /// </summary>
    public class ListControlsTests
    {
        [Fact]
        public void SortingAppliesTheRulesInTurnAndKeepsEachHeaderBeforeItsItems()
        {
            // Grouped by the sorted column, as the list view sorts: each name is a group.
            var a = new Header("Name", "a");
            var b = new Header("Name", "b");
            var items = new List<object> { new Server("a", 5, a), b, new Server("b", 2, b), a, new Server("b", 1, b), new Server("a", 1, a) };
            var rules = new List<SortDefinition>
            {
                new SortDefinition { FieldName = "Name", Comparer = Comparer<string>.Default, Direction = ListSortDirection.Descending },
                new SortDefinition { FieldName = "Load", Comparer = Comparer<int>.Default, Direction = ListSortDirection.Ascending }
            };
            IComparer comparer = ComparerGenerator.Generate(rules, ListSortDirection.Descending, typeof(Server), "Name");

            items.Sort(comparer.Compare);

            // Tracing the sort: the b group comes before the a group because Name is descending,
            // and within each group the header comes first, then its servers by Load ascending, so
            // b1 comes before b2 and a1 before a5.
            Assert.Equal(new[] { "b", "b1", "b2", "a", "a1", "a5" }, items.Select(item => item.ToString()));
        }

        [Fact]
        public void ARuleWhoseComparerDoesNotFitThePropertyIsRejected()
        {
            var rules = new[] { new SortDefinition { FieldName = "Load", Comparer = StringComparer.Ordinal } };

            // Load is an int, so a string comparer given for it makes Generate throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => ComparerGenerator.Generate(rules, ListSortDirection.Ascending, typeof(Server), "Farm"));
        }

        [Fact]
        public void FilteringHidesTheItemsOfCollapsedGroupsAndTheHeadersOfOtherGroupings()
        {
            var collapsed = new Header("Farm", "web") { IsExpanded = false };
            var expanded = new Header("Farm", "apps");
            var filter = new ListViewFilter("Farm");

            // A server under a collapsed header is hidden, while one under an expanded header or
            // with no header is shown; a header of the Farm grouping stays visible even when
            // collapsed, and a header of another property is hidden.
            Assert.False(filter.FilterFunction(new Server("a", 1, collapsed)));
            Assert.True(filter.FilterFunction(new Server("b", 1, expanded)));
            Assert.True(filter.FilterFunction(new Server("c", 1, null)));
            Assert.True(filter.FilterFunction(collapsed));
            Assert.False(filter.FilterFunction(new Header("Site", "x")));
        }

        [Fact]
        public void ReassigningAKeyDropsItsOldValueFromTheReverseMap()
        {
            var map = new TwoWayDictionary<string, int>();
            map.Add("a", 1);

            // The indexer replaces 1 with 2 for key a, so 1 must no longer lead back to a.
            map["a"] = 2;

            Assert.False(map.ContainsKey(1));
            Assert.Equal("a", map.GetKeyFromValue(2));
        }

        [Fact]
        public void EditedValuesAreKeptAndAValueClearedToNullIsStale()
        {
            var servers = new EditableCollectionProperty<string>();
            servers.SetValue(new[] { "a" }, PropertyValueType.Base);
            servers.SetValue(new[] { "a", "b" }, PropertyValueType.Editable);
            var name = new EditableProperty<string>();
            name.SetValue("x", PropertyValueType.Base);
            name.SetValue(null, PropertyValueType.Editable);

            // Both properties end stale: servers because its editable list differs from its base,
            // and name because its editable value was set to null.
            Assert.Equal(new[] { "a", "b" }, servers.GetValue(PropertyValueType.Editable));
            Assert.True(servers.IsStale);
            Assert.True(name.IsStale);
        }

        public class Server : ICanBeGrouped
        {
            private readonly IGroupHeader header;

            public Server(string name, int load, IGroupHeader header)
            {
                Name = name;
                Load = load;
                this.header = header;
            }

            public string Name { get; private set; }

            public int Load { get; private set; }

            /// <summary>
            /// This does nothing, because the test items take their header only through the
            /// constructor.
            /// </summary>
            public void AddGroupHeader(IGroupHeader groupHeader)
            {
            }

            public IGroupHeader GetGroupHeader(string propertyName)
            {
                // The same header comes back for any property name, so a Server belongs to one
                // group whichever column groups the list.
                return header;
            }

            public override string ToString()
            {
                return Name + Load;
            }
        }

        public class Header : IGroupHeader
        {
            public Header(string propertyName, string name)
            {
                PropertyName = propertyName;
                Name = name;
                IsExpanded = true;
            }

            public event EventHandler ExpandedChanged;

            public string PropertyName { get; private set; }

            public string Name { get; private set; }

            public bool IsExpanded { get; set; }

            public int CompareTo(object obj)
            {
                // Headers are ordered by Name with an ordinal comparison, and obj is taken to be
                // another Header.
                return string.CompareOrdinal(Name, ((Header)obj).Name);
            }

            public override string ToString()
            {
                return Name;
            }
        }
    }
}
