/*
 * Builds one static wrapper per configured WING element during construction, then looks them up by
 * element name, ignoring case.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Configuration.WING;
using Obrotro.DeliveryServices.WING.Configuration;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    public class WingManager : IStaticWrapperManager
    {
        /// <summary>
        /// Because keys are case-insensitive, "Store" and "store" address the same wrapper.
        /// </summary>
        private readonly Dictionary<String, IStaticWrapper> wingInstances =
            new Dictionary<String, IStaticWrapper>(StringComparer.OrdinalIgnoreCase);

        public WingManager(WingConfigurationSectionHandler wingSection)
        {
            if (wingSection == null)
            {
                TraceHelper.Tracer.WriteError("Obrotro.DeliveryServices.WING.Adaptors.WingManager passed null wing section");
                throw new ArgumentNullException("wingSection");
            }

            var wingFactory = new WingFactory();

            foreach (WingConfigurationElement element in wingSection.Configurations)
            {
                // The cast throws InvalidCastException if the factory returns anything other than
                // a WingStaticWrapper. Add throws if two elements share a name under
                // case-insensitive comparison. Either failure stops construction as a whole.
                var wing = (WingStaticWrapper)wingFactory.CreateObject(element);
                wingInstances.Add(element.Name, wing);
            }
        }

        public IStaticWrapper GetStaticWrapper(String name)
        {
            IStaticWrapper value;
            // An unknown name gives null instead of an exception.
            if (wingInstances.TryGetValue(name, out value) == false)
            {
                return null;
            }

            return value;
        }
    }
}
