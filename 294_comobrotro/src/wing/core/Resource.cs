/*
 * Keeps a resource's data in two string-keyed maps that subclasses supply through the four
 * abstract getters, each map with a read and a write accessor. The indexer is the one path for
 * attributes: the typed getters take the first value of a list or cast the whole list, and the
 * setters wrap values in a new list. A null value removes an attribute instead of being stored,
 * and behaviors follow the same rule. Keyword checks ignore case, while every other lookup uses
 * the dictionary's own key comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.types;
using PublicAPI.coreapi;

namespace com.obrotro.wing.core
{
    /// <summary>
    /// An entity that a provider publishes: named attributes, each a list of values, and named
    /// behaviors. Subclasses decide where the two maps live; the typed accessors below read and
    /// write the attributes named in AttributeName.
    /// </summary>
    public abstract class Resource
    {
        /// <summary>
        /// Lookups use this map and changes go to getAttributesForWrite, so a subclass that returns
        /// two different dictionaries decides whether a change is seen by later reads.
        /// </summary>
        public abstract Dictionary<String, List<Object>> getAttributesForRead();

        public abstract Dictionary<String, List<Object>> getAttributesForWrite();

        /// <summary>
        /// Behaviors use the same read and write split. These getters are protected internal, so
        /// other code reaches behaviors through getBehavior and setBehavior.
        /// </summary>
        protected internal abstract Dictionary<String, Behavior> getBehaviorsForRead();

        protected internal abstract Dictionary<String, Behavior> getBehaviorsForWrite();

        /// <summary>
        /// The stored list of an attribute, null when the resource has none; setting null removes
        /// the attribute.
        /// </summary>
        public List<Object> this[string name]
        {
            get
            {
                List<Object> values;
                // TryGetValue returns null for a missing name without throwing, but a key that
                // holds an empty list returns that empty list, not null.
                return getAttributesForRead().TryGetValue(name, out values) ? values : null;
            }
            set
            {
                if (value == null)
                {
                    getAttributesForWrite().Remove(name);
                }
                else
                {
                    // The caller's list itself is stored, so later changes to that list show up in
                    // the resource.
                    getAttributesForWrite()[name] = value;
                }
            }
        }

        /// <summary>
        /// The first value of the attribute, or defaultValue when it has none.
        /// </summary>
        public T GetAttributeValue<T>(string name, T defaultValue)
        {
            List<Object> values = this[name];
            // An empty list counts as missing and yields defaultValue. The cast throws
            // InvalidCastException when the stored value has another type; a stored string "true"
            // read as bool is one case.
            return (values == null || values.Count == 0) ? defaultValue : (T)values[0];
        }

        /// <summary>
        /// A copy of the attribute's values, or null when the resource has none.
        /// </summary>
        public T[] GetAttributeValues<T>(string name)
        {
            List<Object> values = this[name];
            // Cast and ToArray build a new array, so changing it leaves the attribute unchanged.
            // An element of another type throws InvalidCastException while the array is filled.
            return values == null ? null : values.Cast<T>().ToArray();
        }

        /// <summary>
        /// Makes value the attribute's only value; null removes the attribute.
        /// </summary>
        public void SetAttributeValue<T>(string name, T value)
        {
            // For a value type T the null test is never true, so SetEnabled(false) stores a list
            // holding false and does not remove the attribute.
            this[name] = value == null ? null : new List<Object> { value };
        }

        public void SetAttributeValues<T>(string name, IEnumerable<T> values)
        {
            // An empty sequence stores an empty list, which hasAttribute reports as present while
            // GetAttributeValue treats it as missing.
            this[name] = values == null ? null : values.Cast<Object>().ToList();
        }

        public bool hasAttribute(string name)
        {
            // A key whose list is empty still counts as present here.
            return getAttributesForRead().ContainsKey(name);
        }

        public void removeAttribute(string name)
        {
            this[name] = null;
        }

        public Behavior getBehavior(string name)
        {
            Behavior behavior;
            return getBehaviorsForRead().TryGetValue(name, out behavior) ? behavior : null;
        }

        /// <summary>
        /// Stores the behavior under name; null removes it.
        /// </summary>
        public void setBehavior(string name, Behavior behavior)
        {
            if (behavior == null)
            {
                getBehaviorsForWrite().Remove(name);
            }
            else
            {
                getBehaviorsForWrite()[name] = behavior;
            }
        }

        /// <summary>
        /// Each Get and Set pair below reads the first value, null when there is none, and writes a
        /// one-element list, so any further values are dropped on write.
        /// </summary>
        public string GetId() { return GetAttributeValue<string>(AttributeName.ID, null); }
        public void SetId(string value) { SetAttributeValue(AttributeName.ID, value); }

        public string GetAggregationId() { return GetAttributeValue<string>(AttributeName.AGGREGATION_ID, null); }
        public void SetAggregationId(string value) { SetAttributeValue(AttributeName.AGGREGATION_ID, value); }

        public string GetDisplayPath() { return GetAttributeValue<string>(AttributeName.DISPLAY_PATH, null); }
        public void SetDisplayPath(string value) { SetAttributeValue(AttributeName.DISPLAY_PATH, value); }

        public string GetDisplayName() { return GetAttributeValue<string>(AttributeName.DISPLAY_NAME, null); }
        public void SetDisplayName(string value) { SetAttributeValue(AttributeName.DISPLAY_NAME, value); }

        public Icon GetDisplayIcon() { return GetAttributeValue<Icon>(AttributeName.DISPLAY_ICON, null); }
        public void SetDisplayIcon(Icon value) { SetAttributeValue(AttributeName.DISPLAY_ICON, value); }

        /// <summary>
        /// Unlike the single-value getters, these return every stored value, or null when the
        /// attribute is missing.
        /// </summary>
        public Icon[] GetMultiImageIcons() { return GetAttributeValues<Icon>(AttributeName.MULTI_IMAGE_ICON); }
        public void SetMultiImageIcons(IEnumerable<Icon> values) { SetAttributeValues(AttributeName.MULTI_IMAGE_ICON, values); }

        public IconType[] GetMultiImageIconsInfo() { return GetAttributeValues<IconType>(AttributeName.MULTI_IMAGE_ICON_INFO); }
        public void SetMultiImageIconsInfo(IEnumerable<IconType> values) { SetAttributeValues(AttributeName.MULTI_IMAGE_ICON_INFO, values); }

        public string GetFullIconHash() { return GetAttributeValue<string>(AttributeName.FULL_ICON_HASH, null); }
        public void SetFullIconHash(string value) { SetAttributeValue(AttributeName.FULL_ICON_HASH, value); }

        public IcoData GetFullIconData() { return GetAttributeValue<IcoData>(AttributeName.FULL_ICON_DATA, null); }
        public void SetFullIconData(IcoData value) { SetAttributeValue(AttributeName.FULL_ICON_DATA, value); }

        public string GetDescription() { return GetAttributeValue<string>(AttributeName.DESCRIPTION, null); }
        public void SetDescription(string value) { SetAttributeValue(AttributeName.DESCRIPTION, value); }

        public string GetOriginalDescription() { return GetAttributeValue<string>(AttributeName.ORIGINALDESCRIPTION, null); }
        public void SetOriginalDescription(string value) { SetAttributeValue(AttributeName.ORIGINALDESCRIPTION, value); }

        public string GetNameOfSource() { return GetAttributeValue<string>(AttributeName.NAME_OF_SOURCE, null); }
        public void SetNameOfSource(string value) { SetAttributeValue(AttributeName.NAME_OF_SOURCE, value); }

        public FarmType GetTypeOfSource() { return GetAttributeValue<FarmType>(AttributeName.TYPE_OF_SOURCE, null); }
        public void SetTypeOfSource(FarmType value) { SetAttributeValue(AttributeName.TYPE_OF_SOURCE, value); }

        public string GetAggregationGroup() { return GetAttributeValue<string>(AttributeName.AGGREGATION_GROUP, null); }
        public void SetAggregationGroup(string value) { SetAttributeValue(AttributeName.AGGREGATION_GROUP, value); }

        public string GetIdAtSource() { return GetAttributeValue<string>(AttributeName.ID_AT_SOURCE, null); }
        public void SetIdAtSource(string value) { SetAttributeValue(AttributeName.ID_AT_SOURCE, value); }

        public string GetAccessUrl() { return GetAttributeValue<string>(AttributeName.ACCESS_URL, null); }
        public void SetAccessUrl(string value) { SetAttributeValue(AttributeName.ACCESS_URL, value); }

        /// <summary>
        /// A resource without the attribute counts as enabled.
        /// </summary>
        public bool GetEnabled() { return GetAttributeValue<bool>(AttributeName.ENABLED, true); }
        /// <summary>
        /// A stored false is the only way to disable a resource, because a missing attribute or an
        /// empty list reads as true.
        /// </summary>
        public void SetEnabled(bool value) { SetAttributeValue(AttributeName.ENABLED, value); }

        /// <summary>
        /// An empty array when the resource has no type.
        /// </summary>
        public string[] GetResourceTypes() { return GetAttributeValues<string>(AttributeName.RESOURCE_TYPE) ?? new string[0]; }
        /// <summary>
        /// The null-coalescing in GetResourceTypes only acts when the attribute is missing; a
        /// stored empty list already yields an empty array.
        /// </summary>
        public void SetResourceTypes(IEnumerable<string> values) { SetAttributeValues(AttributeName.RESOURCE_TYPE, values); }

        /// <summary>
        /// Returns null when the attribute is missing, unlike GetResourceTypes, which is why
        /// HasKeyword tests for null.
        /// </summary>
        public string[] GetKeywords() { return GetAttributeValues<string>(AttributeName.KEYWORDS); }
        public void SetKeywords(IEnumerable<string> values) { SetAttributeValues(AttributeName.KEYWORDS, values); }

        /// <summary>
        /// Keywords compare without regard to case.
        /// </summary>
        public bool HasKeyword(string keyword)
        {
            string[] keywords = GetKeywords();
            // For example, stored keywords {"Auto"} and keyword "auto" give true, and a resource
            // without keywords gives false.
            return keywords != null && keywords.Any(k => string.Equals(k, keyword, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Whether the resource has any of the keywords (compared without regard to case).
        /// </summary>
        public bool HasAnyKeyword(IEnumerable<string> keywords)
        {
            // Any stops at the first keyword found and returns false for an empty sequence; a null
            // sequence makes Any throw ArgumentNullException.
            return keywords.Any(HasKeyword);
        }

        public PropertyValues GetProperties() { return GetAttributeValue<PropertyValues>(AttributeName.PROPERTIES, null); }
        public void SetProperties(PropertyValues value) { SetAttributeValue(AttributeName.PROPERTIES, value); }
    }
}
