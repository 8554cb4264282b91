/*
 * Exception type that carries only a caller-supplied message, which it passes to the base
 * Exception.
 */
using System;

namespace com.obrotro.wing.config
{
    public class ConfigurationException : Exception
    {
        public ConfigurationException(string msg) : base(msg)
        {
        }
    }
}
