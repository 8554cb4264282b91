/*
 * Acts as the root item of the provider's tree over an IConfiguration. The constructor looks up
 * the section group named by DeliveryServicesSectionGroupName and the connection strings section,
 * and adds a wrapper for each one found; these are the root's only children. GetObject walks a
 * path one segment at a time from this root through GetChildObject, matching names without regard
 * to case. Save writes the configuration back only when at least one child was loaded. Most other
 * IItemWrapper operations are not supported at the root and throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;
using Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model
{
    public class FeatureConfiguration : IItemWrapper
    {
        #region Fields

        private const string DeliveryServicesConfigurationChildName = "DeliveryServices";
        private const string DeliveryServicesSectionGroupName = "obrotro.deliveryservices";

        private const string ConnectionStringsConfigurationChildName = "ConnectionStrings";
        private const string ConnectionStringsSectionName = "connectionStrings";
        private readonly IConfiguration configuration;
        /// <summary>
        /// Children of the root, filled once by LoadConfigurations during construction; it holds at
        /// most two entries.
        /// </summary>
        private readonly List<IItemWrapper> configurations = new List<IItemWrapper>();
        /// <summary>
        /// Set when either child is loaded; Save throws without it.
        /// </summary>
        private bool saveableConfigurationsLoaded;

        #endregion

        #region Constructors

        /// <summary>
        /// Children are loaded here, so they reflect the configuration as it was when this object
        /// was constructed.
        /// </summary>
        public FeatureConfiguration(IConfiguration config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            configuration = config;

            LoadConfigurations();
        }

        #endregion

        #region Properties

        public string Name
        {
            // The root's name is a single backslash.
            get { return "\\"; }
        }

        #endregion

        #region Public methods

        public virtual void Save()
        {
            if (saveableConfigurationsLoaded)
            {
                configuration.Save();
            }
            else
            {
                throw new NotSupportedException("Nothing to save.");
            }
        }
        #endregion

        #region Private methods

        private void LoadConfigurations()
        {
            var cfgGrp = configuration.GetSectionGroup(DeliveryServicesSectionGroupName);
            if (cfgGrp != null)
            {
                configurations.Add(new ConfigurationSectionGroupWrapper(cfgGrp, DeliveryServicesConfigurationChildName));
                saveableConfigurationsLoaded = true;
            }

            var cfgSec = configuration.GetSection(ConnectionStringsSectionName);
            // The connection strings section is added only when ElementInformation.IsPresent
            // reports it present in the configuration file. The section group is added whenever
            // GetSectionGroup returns one.
            if (cfgSec != null && cfgSec.ElementInformation.IsPresent)
            {
                configurations.Add(new ConfigurationSectionWrapper(cfgSec,
                                                                   ConnectionStringsConfigurationChildName));
                saveableConfigurationsLoaded = true;
            }
        }

        #endregion

        #region IItemWrapper Members
        
        /// <summary>
        /// Each non-empty segment picks a child of the current object by name; a segment with no
        /// match returns null instead of throwing. Example: 'X:\DeliveryServices\Foo' splits into
        /// DeliveryServices and Foo, so the root finds its DeliveryServices child and asks that
        /// wrapper for Foo. 'X:\' splits into nothing and returns the root.
        /// </summary>
        public IItemWrapper GetObject(string path)
        {
            var childNames = Helpers.SplitPath(path);

            IItemWrapper currentObject = (IItemWrapper)(GetItem());

            try
            {
                foreach (var childName in childNames)
                {
                    if (!string.IsNullOrEmpty(childName))
                    {
                        currentObject = currentObject.GetChildObject(childName);
                        if (currentObject == null)
                        {
                            return null;
                        }
                    }
                }

                return currentObject;
            }
            catch (ConfigurationErrorsException ex)
            {

                // Follows the chain of TargetInvocationException inner exceptions below the
                // ConfigurationErrorsException. If there is such a chain, the exception wrapped by
                // its last link is thrown, or that link itself when it wraps nothing. Otherwise
                // the ConfigurationErrorsException is thrown again.
                Exception finalException = ex;
                while (finalException.InnerException != null && finalException.InnerException is System.Reflection.TargetInvocationException)
                {
                    finalException = finalException.InnerException;
                }

                if (finalException is System.Reflection.TargetInvocationException)
                {
                    if (finalException.InnerException != null)
                    {
                        throw (finalException.InnerException);
                    }
                }

                throw finalException;
            }
        }

        /// <summary>
        /// Returns the root itself, which is what lets GetObject cast the result to IItemWrapper
        /// and start walking from here.
        /// </summary>
        public virtual object GetItem()
        {
            return this;
        }

        public virtual void SetItem(string itemName, object value)
        {
            throw new NotSupportedException();
        }

        public virtual bool IsItemContainer
        {
            get { return true; }
        }

        public virtual void Remove(string itemName)
        {
            throw new NotSupportedException();
        }

        public virtual void ClearItem()
        {
            throw new NotSupportedException();
        }

        public virtual bool HasChildItems()
        {
            return (configurations.Count > 0);
        }

        public virtual IItemWrapper GetChildObject(string itemName)
        {
            return SelectItemByName(configurations, itemName);
        }

        static IItemWrapper SelectItemByName(IEnumerable<IItemWrapper> list, string itemName)
        {
            // Returns the first child whose name matches ignoring case, or null when none does.
            return list.FirstOrDefault(item => (item.Name.Equals(itemName, StringComparison.OrdinalIgnoreCase)));
        }

        public virtual List<IItemWrapper> GetChildren()
        {
            // Returns a new list, so callers who change it do not change the root's children.
            return configurations.ToList();
        }

        public virtual List<string> GetPSProperties()
        {
            // The root has no properties of its own, and GetPSProperty returns null for every
            // name, so ConfigurationCmdletProviderHelper.GetProperties reports any requested name
            // as missing.
            return new List<string>();
        }

        public virtual Property GetPSProperty(string propertyName)
        {
            return null;
        }

        public virtual void SetPSProperty(string propertyName, object propertyValue)
        {
            throw new NotSupportedException();
        }

        public virtual void ClearPSProperty(string propertyName)
        {
            throw new NotSupportedException();
        }

        public virtual void AddNewItem(string itemName, object value)
        {
            throw new NotSupportedException();
        }



        #endregion

     
    }
}
