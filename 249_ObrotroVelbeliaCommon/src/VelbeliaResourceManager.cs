using System;
using System.Globalization;

namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// A static resource manager for VELBELIA
    /// </summary>
    public sealed class VelbeliaResourceManager
    {

        /// <summary>
        /// The resource manager.
        /// </summary>
        private VelbeliaResourceManager()
        {
            //Intentionally Left Blank. Declared private to create singleton.
        }

        /// <summary>
        /// Gets a formatted resource string.
        /// </summary>
        /// <param name="name">The name of the resource to look for.</param>
        /// <param name="args">Optional arguments passed used to format the string.</param>
        /// <returns>The resource string with the specified name if it exists, String.Empty otherwise.</returns>
        public static string GetString(string name, params Object[] args)
        {
            // Delegates with evaluation off. A call whose only extra argument is a bool binds to
            // the other overload.
            return GetString(name, false, args);
        }

        /// <summary>
        /// Gets a formatted resource string, optionally evaluating it first.
        /// </summary>
        /// <param name="name">The name of the resource to look for.</param>
        /// <param name="evaluateString">If true, resourceString is passed through expression evaluator</param>
        /// <param name="args">Optional arguments passed used to format the string.</param>
        /// <returns>The resource string with the specified name if it exists, String.Empty otherwise.</returns>
        public static string GetString(string name, bool evaluateString, params Object[] args)
        {
            // Without an engine every lookup returns empty rather than throwing.
            if (Engine != null)
            {
                // Example: name Title is looked up as Strings.Title in the engine's property
                // store.
                String resourceKey = "Strings." + name;
                string resourceString;
                if (Engine.PropertyStore.TryGetValue(resourceKey, out resourceString))
                {
                    // expand any variables in the resource string
                    if (evaluateString)
                    {
                        // Evaluation runs before formatting, so placeholders such as {0} must pass
                        // through the evaluator unchanged.
                        resourceString = Expression.EvaluateString(resourceString);
                    }

                    // Format the string based on inbound params
                    resourceString = String.Format(CultureInfo.CurrentCulture, resourceString, args);
                    // Formatted with the current culture because the text is user-facing. A
                    // placeholder with no matching argument throws FormatException.
                    return resourceString;
                }
            }

            // To the caller, an unknown name and a missing engine look the same.
            return String.Empty;
        }

        /// <summary>
        /// Public Engine object.
        /// </summary>
        public static IVelbeliaEngine Engine { get; set; }
    }
}
