/*
 * Carries an object together with its provider path and a flag telling whether that object is a
 * container.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;
using Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model
{
    public class PSWriteableObject
    {
        public object Object { get; set; }

        public bool IsContainer
        {
            get;
            set;
        }

        public string Path
        {
            get;
            set;
        }
    }
}
