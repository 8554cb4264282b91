namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions
{
    using System;

    /// <summary>
    /// The pluggable scope node wizard extension attribute - Decorate each extension class with this attribute to identify extensions once they've been loaded from file.
    /// This attribute tells the pluggable MMC Command Wizard Framework that the class objects should be loaded as extensions to the pluggable Command Wizard Framework.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class PluggableScopeNodeWizardExtensionAttribute : Attribute
    {
    }
}
