/*
 * Holds a list of registry entries to keep and turns the whole list into one XML string, so
 * callers fill the list and then call GetSerializedList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.InstallController.Configuration
{
    public class PreserveRegistryLookup : List<PreserveRegistryLookupEntry>
    {
        public PreserveRegistryLookup()
        {
        }

        public string GetSerializedList()
        {
            var serializer = new XmlSerializer(typeof(PreserveRegistryLookup));
            var writer = new StringWriter();

            // ensure no namespaces are added to the PreserveRegistryLookup xml 
            var emptyNamepsaces = new XmlSerializerNamespaces();
            emptyNamepsaces.Add(String.Empty, String.Empty);

            serializer.Serialize(writer, this, emptyNamepsaces);

            // StringWriter reports UTF-16, so the XML declaration written here names utf-16
            // whatever encoding is later used to save the text.
            return writer.ToString();
        }
    }
}
