/*
 * Exposes a configuration section with two required child elements, a route table and a
 * common-data object collection, as typed properties that read and write through the base
 * ConfigurationSection indexer.
 */
using System.Configuration;

using Obrotro.DeliveryServices.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration;

namespace Obrotro.DeliveryServices.DazzleResources.Configuration
{
    public class DazzleResourcesSectionHandler : ConfigurationSection
    {
        #region Private Constants
        private const string RouteTableAttribute = "routeTable";
        private const string CommonDataAttribute = "commonData";
        #endregion

        #region Public Properties
        /// <summary>
        /// With IsRequired set, loading the section fails with a configuration error when this
        /// element is absent.
        /// </summary>
        [ConfigurationProperty(RouteTableAttribute, IsRequired = true)]
        public RouteTableElement RouteTable
        {
            // The as cast yields null instead of throwing if the stored value has another type.
            get { return this[RouteTableAttribute] as RouteTableElement; }
            set { this[RouteTableAttribute] = value; }
        }

        [ConfigurationProperty(CommonDataAttribute, IsRequired = true)]
        public ObjectCollection CommonData
        {
            get { return this[CommonDataAttribute] as ObjectCollection; }
            set { this[CommonDataAttribute] = value; }
        }
        #endregion
    }
}
