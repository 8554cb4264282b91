/*
 * Holds the cmdlet noun and the GUID that identifies the web receiver feature class to the
 * framework controller.
 */
using System;

namespace Obrotro.DeliveryServices.WebReceiver.Cmdlets
{
    public static class InstallerConstants
    {
        public const string WebReceiverNoun = "DSWebReceiver";
        public static readonly Guid WebReceiverClassGuid= new Guid("d1f86b08-6a5e-4552-b773-ff7a84edd904");
    }
}
