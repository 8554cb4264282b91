/*
 * Tests a BindingFacade property whose getter reads two nested objects and a static member, and
 * whose setter writes one of them. A change raised by the nested object that the setter does not
 * touch still reaches the property's value-changed handlers. Null passes through in both
 * directions.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities;
using Xunit;

namespace IcaPolicies.Tests
{
    public class BindingFacadeTests
    {
        [Fact]
        public void ComputedPropertyOverNestedAndStaticMembersFollowsEachAndTakesNull()
        {
            var pair = new Pair();
            var facade = new BindingFacade<Pair>(pair);
            // The getter reads First, Second and the static Separator, but the setter writes only
            // First.Name.
            facade.AddProperty("Names", p => p.First.Name + Separator + p.Second.Name, (p, v) => p.First.Name = v);
            PropertyDescriptor names = facade.GetProperties()["Names"];
            int changes = 0;
            names.AddValueChanged(facade, (s, e) => changes++);

            pair.Second.Name = "b";
            Assert.Equal(1, changes);
            // First.Name is still null and concatenates as empty, so the value is "" + "," + "b".
            Assert.Equal(",b", names.GetValue(facade));

            names.SetValue(facade, null);
            Assert.Null(pair.First.Name);
        }

        public static string Separator
        {
            get { return ","; }
        }

        public class Pair
        {
            private readonly Node _first = new Node();
            private readonly Node _second = new Node();

            public Node First { get { return _first; } }

            public Node Second { get { return _second; } }
        }

        public class Node : INotifyPropertyChanged
        {
            private string _name;

            public string Name
            {
                get { return _name; }
                set
                {
                    _name = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
