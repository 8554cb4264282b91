/*
 * Attaches PathNameValidator to a configuration property, so its string value must pass
 * PathUtilities.IsPathNameValid.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class PathNamePropertyAttribute : ConfigurationValidatorAttribute
    {
        public PathNamePropertyAttribute() : base(typeof(PathNameValidator))
        {}
    }
}
