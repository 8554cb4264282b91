using System;

namespace Obrotro.GroupPolicy.Filters
{
    /// <summary>
    /// Marks the property of a filter's parameters that takes the value given to New-Item, so the
    /// provider can copy that value into it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class FilterValueParameterAttribute : Attribute
    {
    }
}
