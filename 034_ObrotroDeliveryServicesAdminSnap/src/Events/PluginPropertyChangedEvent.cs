/*
 * Defines an event whose payload names a plugin, one of its properties and the property's new
 * value. PluggableScopeNodeBase publishes it with the property name "Mode" whenever a node's mode
 * actually changes.
 */
using System;
using System.ComponentModel;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class PluginPropertyChangedEvent : CompositePresentationEvent<PluginPropertyChangedEventArgs>
    {
    }

    public class PluginPropertyChangedEventArgs : EventArgs
    {
        public PluginPropertyChangedEventArgs([Localizable(false)] string pluginName, [Localizable(false)] string propertyName, object newValue)
        {
            PluginName = pluginName;
            PropertyName = propertyName;
            NewValue = newValue;
        }

        public string PluginName { get; private set; }

        public string PropertyName { get; private set; }

        public object NewValue { get; private set; }    
    }
}
