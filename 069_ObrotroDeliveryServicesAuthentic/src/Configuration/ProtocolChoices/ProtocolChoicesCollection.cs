/*
 * A configuration collection of protocol choice elements, keyed by string: the protocol name that
 * ProtocolChoiceElement marks as its key.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices
{
    [ConfigurationCollection(typeof(ProtocolChoiceElement))]
    public class ProtocolChoicesCollection : ConfigurationElementCollection<string, ProtocolChoiceElement>
    {
    }
}
