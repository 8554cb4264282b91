using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Configuration
{
    /// <summary>
    /// An object named in configuration: the factory type that creates it and, optionally, the
    /// configuration section (a path as <see cref="ConfigurationUtil.GetSection"/> reads it) that
    /// the factory is given.
    /// </summary>
    public class ObjectElement : ConfigurationElement
    {
        private const string NameAttribute = "name";
        private const string FactoryAttribute = "factory";
        private const string SectionAttribute = "section";

        [ConfigurationProperty(NameAttribute, IsRequired = true, IsKey = true)]
        public String Name
        {
            get { return (String)this[NameAttribute]; }
            set { this[NameAttribute] = value; }
        }

        [ConfigurationProperty(FactoryAttribute, IsRequired = true)]
        public String Factory
        {
            get { return (String)this[FactoryAttribute]; }
            set { this[FactoryAttribute] = value; }
        }

        [ConfigurationProperty(SectionAttribute, IsRequired = false)]
        public String Section
        {
            get { return (String)this[SectionAttribute]; }
            set { this[SectionAttribute] = value; }
        }

        public Object CreateObject()
        {
            return ObjectFactory.CreateObjectFromFactory(Factory, ConfigurationUtil.GetSection(Section));
        }
    }
}
