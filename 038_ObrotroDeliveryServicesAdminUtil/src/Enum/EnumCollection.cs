/*
 * Builds a list of enum values paired with descriptions from a resource manager, one entry per
 * public member of TEnum, and lets callers look entries up by value. EnumContainer holds one value
 * and its text, shows the text through ToString and compares by value only.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using Obrotro.DeliveryServices.Admin.Utils.Properties;

namespace Obrotro.DeliveryServices.Admin.Utils.Enum
{
    public class EnumCollection<TEnum> : List<EnumContainer<TEnum>> where TEnum : struct
    {
        public const string DefaultEnumDescriptionPrefix = "ENUM_";

        public EnumCollection(ResourceManager resourceManager, string prefix = DefaultEnumDescriptionPrefix)
        {
            var type = typeof (TEnum);

            // The struct constraint admits any value type, so the enum check has to happen at run
            // time.
            if (!type.IsEnum)
            {
                throw new ArgumentException(Resources.EnumCollection_ArgumentException_OnlyEnumTypesSupported);
            }

            var fields = typeof(TEnum).GetFields(BindingFlags.Static | BindingFlags.Public);

            foreach (var field in fields)
            {
                var fieldValue = (TEnum)field.GetValue(null);

                // The resource key is the prefix plus the member name, e.g. "ENUM_Active" for a
                // member named Active.
                var enumContainer = new EnumContainer<TEnum>(fieldValue, resourceManager.GetString(prefix + field.Name));

                Add(enumContainer);
            }
        }

        public EnumContainer<TEnum> this[TEnum index]
        {
            get
            {
                try
                {
                    // Returns the first container holding that value, or null when none matches;
                    // any exception is also turned into null.
                    return Find(container => container.OriginalValue.Equals(index));
                }
                catch
                {
                    return null;
                }
            }
        }
    }

    public sealed class EnumContainer<TEnum> where TEnum : struct
    {
        public EnumContainer(TEnum value, string description)
        {
            this.OriginalValue = value;
            this.Description = description;
        }

        public TEnum OriginalValue { get; private set; }

        public string Description { get; private set; }

        public override string ToString()
        {
            return this.Description;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var enumContainer = obj as EnumContainer<TEnum>;
            if (enumContainer != null)
            {
                // Descriptions are ignored, so two containers with the same value are equal even
                // when their text differs.
                return enumContainer.OriginalValue.Equals(this.OriginalValue);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return this.OriginalValue.GetHashCode();
        }
    }
}
