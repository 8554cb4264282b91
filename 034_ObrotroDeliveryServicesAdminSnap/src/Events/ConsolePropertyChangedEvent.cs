/*
 * Defines an event whose payload pairs a ConsoleProperty with its new value, so subscribers learn
 * which console-wide setting changed and what it changed to.
 */
using System;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class ConsolePropertyChangedEvent : CompositePresentationEvent<ConsolePropertyChangedEventArgs>
    {
    }

    public class ConsolePropertyChangedEventArgs : EventArgs
    {
        public ConsolePropertyChangedEventArgs(ConsoleProperty property, object newValue)
        {
            Property = property;
            NewValue = newValue;
        }

        public ConsoleProperty Property { get; private set; }

        public object NewValue { get; private set; }    
    }
}
