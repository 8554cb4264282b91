using System;
using System.Management.Automation;
using System.Reflection;

namespace Obrotro.Management.Automation
{
    /// <summary>
    /// Turns an object that a cmdlet wrote into the data class that stands for it.
    /// </summary>
    public static class PSObjectHelper
    {
        /// <summary>
        /// The object itself when it already is a T; otherwise a new T whose writable properties
        /// take the values of the object's properties of the same name. Null for a null object.
        /// </summary>
        public static T ConvertTo<T>(PSObject obj) where T : class
        {
            if (obj == null)
            {
                return null;
            }
            T typed = obj.BaseObject as T;
            if (typed != null)
            {
                return typed;
            }
            T result = (T)Activator.CreateInstance(typeof(T), true);
            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                PSPropertyInfo source = obj.Properties[property.Name];
                if (property.CanWrite && property.GetIndexParameters().Length == 0 && source != null && source.Value != null)
                {
                    Type target = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    object value = target.IsInstanceOfType(source.Value)
                        ? source.Value
                        : target.IsEnum ? Enum.Parse(target, source.Value.ToString(), true) : Convert.ChangeType(source.Value, target);
                    property.SetValue(result, value, null);
                }
            }
            return result;
        }
    }
}
