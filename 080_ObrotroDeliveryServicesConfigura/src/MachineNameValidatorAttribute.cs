/*
 * Attaches MachineNameValidator to a configuration property; the base attribute creates the
 * validator from the type passed here.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class MachineNameValidatorAttribute : ConfigurationValidatorAttribute
    {
        public MachineNameValidatorAttribute() : base(typeof(MachineNameValidator))
        {}

    }
}
