/*
 * Marker attribute with no members; it may appear once on a class and is not inherited by
 * subclasses.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class PluggableScopeNodeExtensionAttribute : Attribute
    {
    }
}
