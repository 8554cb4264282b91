/*
 * Immutable pair of a name and a value, fixed at construction; neither is checked, so either may
 * be null.
 */
using System;

namespace com.obrotro.wing.core.xmlclient.util
{
    public class NameValuePair
    {
        public NameValuePair(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public String Name { get; private set; }

        public String Value { get; private set; }
    }
}
