/*
 * Defines three Java fallback modes, each registered under its lowercased config string in a
 * static dictionary during construction. fromString uses that dictionary for case-insensitive
 * lookup.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using System;
using System.Collections.Generic;

namespace com.obrotro.wi.types
{
    /// <summary>
    /// Types of Java fallback mode.
    /// </summary>
    public sealed class JavaFallbackMode
    {
        /// <summary>
        /// Must come before the instance fields, so that it is created before their constructors
        /// add to it.
        /// </summary>
        private static readonly Dictionary<string, JavaFallbackMode> ALL_INSTANCES = new Dictionary<string, JavaFallbackMode>();

        public static readonly JavaFallbackMode NONE = new JavaFallbackMode("None");
        public static readonly JavaFallbackMode AUTO = new JavaFallbackMode("Auto");
        public static readonly JavaFallbackMode MANUAL = new JavaFallbackMode("Manual");

        private readonly String configString;

        private JavaFallbackMode(String configString)
        {
            this.configString = configString;
            ALL_INSTANCES[configString.ToLower()] = this;
        }

        override public string ToString()
        {
            return configString;
        }

        public override int GetHashCode()
        {
            // The hash is simply the config string's own hash.
            return configString.GetHashCode();
        }

        public static JavaFallbackMode fromString(String str)
        {
            // "MANUAL" lowercases to "manual" and returns MANUAL; a null argument throws on
            // ToLower.
            return ALL_INSTANCES.GetOrDefault(str.ToLower());
        }
    }
}
