/*
 * Defines an attribute that attaches a category name to its target, as used on
 * Logger.LoggingCategory.
 */
using System;

namespace Obrotro.DeliveryServices.Logging.Attributes
{
    public class LoggingCategoryAttribute : Attribute
    {
        public string Name { get; private set; }

        public LoggingCategoryAttribute(string name)
        {
            // Both null and empty names are rejected, so Name is never empty.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentOutOfRangeException("name");
            }

            Name = name;
        }
    }
}
